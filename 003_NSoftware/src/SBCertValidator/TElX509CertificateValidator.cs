/*
 * Manages the resources and caches a certificate validator uses. It tears down owned storages and
 * the pools of CRL retrievers, OCSP clients and certificate retrievers. It hands out a retriever
 * or client for a location, taken from a pool or else from the matching manager. It records the
 * certificates, CRLs and OCSP responses used in a validation, and reads and writes validation
 * results in the shared certificate cache returned by __Global.GetCertificateCache. A cached
 * result is reused only when the settings recorded with it match the current ones, as compared by
 * ValidationParametersChanged and RevocationBasedValidationParametersChanged. Results can be
 * collected in an interim cache and merged into the shared one later, and the fields at the end
 * hold the settings, handlers, storages and pools these methods share.
 */
using System;
using SBCertValidator;



namespace SBCertValidator
{
	[SBTypes.PopulateAsyncMethods(true)]
	public partial class TElX509CertificateValidator : SBBaseClasses.TSBControlBase
	{
        // begin internal methods declaration
        protected internal void DeleteStorages()
        {
            // Frees the owned chain and cached-CA storages and the trusted, known, blocked, CRL
            // and OCSP-response lists, leaving each field null. Each list is emptied through its
            // Clear method first, so that method runs while the list still exists. Self is only an
            // alias for this.
            TElX509CertificateValidator Self = this;

            // FreeAndNil takes an Object by reference, so each field is copied into StorageTemp,
            // freed there, and the nulled value is cast back into the field. Assigning back is
            // what leaves the field null instead of pointing at a freed object.
            Object StorageTemp = FChainCertificates;
            SBUtils.__Global.FreeAndNil(ref StorageTemp);
            FChainCertificates = (SBCustomCertStorage.TElMemoryCertStorage)StorageTemp;
            StorageTemp = FCachedCACertificates;
            SBUtils.__Global.FreeAndNil(ref StorageTemp);
            FCachedCACertificates = (SBCustomCertStorage.TElMemoryCertStorage)StorageTemp;

            Self.ClearTrustedCertificates();
            StorageTemp = FTrustedCertificates;
            SBUtils.__Global.FreeAndNil(ref StorageTemp);
            FTrustedCertificates = (SBLists.ArrayList)StorageTemp;

            Self.ClearKnownCertificates();
            StorageTemp = FKnownCertificates;
            SBUtils.__Global.FreeAndNil(ref StorageTemp);
            FKnownCertificates = (SBLists.ArrayList)StorageTemp;

            Self.ClearBlockedCertificates();
            StorageTemp = FBlockedCertificates;
            SBUtils.__Global.FreeAndNil(ref StorageTemp);
            FBlockedCertificates = (SBLists.ArrayList)StorageTemp;

            Self.ClearKnownCRLs();
            StorageTemp = FKnownCRLs;
            SBUtils.__Global.FreeAndNil(ref StorageTemp);
            FKnownCRLs = (SBLists.ArrayList)StorageTemp;

            Self.ClearKnownOCSPResponses();
            StorageTemp = FKnownOCSPResponses;
            SBUtils.__Global.FreeAndNil(ref StorageTemp);
            FKnownOCSPResponses = (SBLists.ArrayList)StorageTemp;
        }

        /// <summary>
        /// Frees every retriever still in the FCRLRetrievers pool, then the list itself, leaving
        /// the field null. The list must exist, since a null list would fail on Count.
        /// </summary>
        protected internal void DeleteCRLRetrievers()
        {
            Int32 i = 0;     /* index var */
            // i__1 is raised to Count, and the do-while runs while i != Count. An empty list gives
            // i__1 = -1, so the loop is skipped. With Count 3 the loop runs for i = 0, 1 and 2.
            Int32 i__1 = FCRLRetrievers.Count - 1;

            if (i <= i__1)
            {
                i__1 = i__1 + 1;
                do
                {
                    {
                        ((SBCRLStorage.TElCustomCRLRetriever)(FCRLRetrievers[i])).Free();
                    }
                    i++;
                } while (i != i__1);
            }

            Object ListTemp = FCRLRetrievers;
            SBUtils.__Global.FreeAndNil(ref ListTemp);
            FCRLRetrievers = (SBLists.ArrayList)ListTemp;
        }

        /// <summary>
        /// Same teardown for the OCSP client pool: each client is freed, then the list, and
        /// FOCSPClients ends up null.
        /// </summary>
        protected internal void DeleteOCSPClients()
        {
            Int32 i = 0;     /* index var */
            Int32 i__1 = FOCSPClients.Count - 1;

            if (i <= i__1)
            {
                i__1 = i__1 + 1;
                do
                {
                    {
                        ((SBOCSPClient.TElOCSPClient)(FOCSPClients[i])).Free();
                    }
                    i++;
                } while (i != i__1);
            }

            Object ListTemp = FOCSPClients;
            SBUtils.__Global.FreeAndNil(ref ListTemp);
            FOCSPClients = (SBLists.ArrayList)ListTemp;
        }

        /// <summary>
        /// Same teardown for the certificate retriever pool, leaving FCertificateRetrievers null.
        /// </summary>
        protected internal void DeleteCertificateRetrievers()
        {
            Int32 i = 0;     /* index var */
            Int32 i__1 = FCertificateRetrievers.Count - 1;

            if (i <= i__1)
            {
                i__1 = i__1 + 1;
                do
                {
                    {
                        ((SBCertRetriever.TElCustomCertificateRetriever)(FCertificateRetrievers[i])).Free();
                    }
                    i++;
                } while (i != i__1);
            }

            Object ListTemp = FCertificateRetrievers;
            SBUtils.__Global.FreeAndNil(ref ListTemp);
            FCertificateRetrievers = (SBLists.ArrayList)ListTemp;
        }

        /// <summary>
        /// Records a certificate used during validation once. It is added only when IndexOf finds
        /// no match, so repeated calls for the same certificate leave a single entry.
        /// </summary>
        protected internal void AddUsedCertificate(SBX509.TElX509Certificate Cert)
        {
            if (FUsedCertificates.IndexOf(Cert) < 0)
            {
                FUsedCertificates.Add(Cert, false);
            }
        }

        /// <summary>
        /// Same single-entry rule for CRLs. ClearUsedValidationInfo only removes these from
        /// FUsedCRLs and does not free them.
        /// </summary>
        protected internal void AddUsedCRL(SBCRL.TElAbstractCRL Crl)
        {
            if (FUsedCRLs.IndexOf(Crl) < 0)
            {
                FUsedCRLs.Add(Crl);
            }
        }

        /// <summary>
        /// Scans FUsedOCSPResponses for an entry that EqualsTo the given response and, if none
        /// matches, stores a fresh copy made with Assign. The list therefore holds its own objects,
        /// the caller keeps OcspResp, and ClearUsedValidationInfo frees the stored copies.
        /// </summary>
        protected internal void AddUsedOCSPResponse(SBOCSPClient.TElOCSPResponse OcspResp)
        {
            SBOCSPClient.TElOCSPResponse lResp;
            Int32 i;
            Boolean Found;
            Found = false;
            Int32 i__1 = FUsedOCSPResponses.Count - 1;
            i = 0;

            // A match breaks out early with Found set. An empty list skips the loop and leaves
            // Found false, so the response is stored.
            if (i <= i__1)
            {
                i__1 = i__1 + 1;
                do
                {
                    if (((SBOCSPClient.TElOCSPResponse)(FUsedOCSPResponses[i])).EqualsTo(OcspResp))
                    {
                        Found = true;
                        break;
                    }
                    i++;
                } while (i != i__1);
            }

            if (!Found)
            {
                lResp = new SBOCSPClient.TElOCSPResponse();
                lResp.Assign(OcspResp);
                FUsedOCSPResponses.Add(lResp);
            }
        }

        /// <summary>
        /// Resets the record of items used in a validation. Certificates and CRLs are only removed.
        /// OCSP responses are freed first, since AddUsedOCSPResponse created them, and the list is
        /// cleared afterwards so it never keeps freed objects.
        /// </summary>
        protected internal void ClearUsedValidationInfo()
        {
            FUsedCertificates.Clear();
            FUsedCRLs.Clear();
            Int32 i = 0;     /* index var */
            Int32 i__1 = FUsedOCSPResponses.Count - 1;

            if (i <= i__1)
            {
                i__1 = i__1 + 1;
                do
                {
                    {
                        ((SBOCSPClient.TElOCSPResponse)(FUsedOCSPResponses[i])).Free();
                    }
                    i++;
                } while (i != i__1);
            }

            FUsedOCSPResponses.Clear();
        }

        /// <summary>
        /// True when any general setting differs, via ValidationParametersChanged, or when any of
        /// the ten revocation settings here differs between this validator and those stored in Res.
        /// IsCertificateInCache calls it only when revocation checking is active.
        /// </summary>
        protected internal Boolean RevocationBasedValidationParametersChanged(TElX509CertificateValidationResult Res)
        {
            TElX509CertificateValidator Self = this;

            Boolean result = Self.ValidationParametersChanged(Res) ||
                Self.CheckCRL != Res.CheckCRL ||
                Self.CheckOCSP != Res.CheckOCSP ||
                Self.IgnoreBadOCSPChains != Res.IgnoreBadOCSPChains ||
                Self.MandatoryCRLCheck != Res.MandatoryCRLCheck ||
                Self.MandatoryOCSPCheck != Res.MandatoryOCSPCheck ||
                Self.MandatoryRevocationCheck != Res.MandatoryRevocationCheck ||
                Self.ForceRevocationCheckForRoot != Res.ForceRevocationCheckForRoot ||
                Self.OfflineMode != Res.OfflineMode ||
                Self.RevocationCheckPreference != Res.RevocationCheckPreference ||
                Self.IgnoreOCSPNoCheckExtension != Res.IgnoreOCSPNoCheckExtension;

            return result;
        }

        /// <summary>
        /// Compares fifteen validator settings with those recorded in a cached result. Any
        /// difference means the result was produced under other rules and must not be reused.
        /// Settings not listed, such as FWeakAlgorithmHandlingMode or FIgnoreCRLIssuerKeyID, do not
        /// prevent a match.
        /// </summary>
        protected internal Boolean ValidationParametersChanged(TElX509CertificateValidationResult Res)
        {
            TElX509CertificateValidator Self = this;

            Boolean result = Res.IgnoreSystemTrust != Self.IgnoreSystemTrust ||
                Res.UseSystemStorages != Self.UseSystemStorages ||
                Res.SystemStoreFlags != Self.SystemStoreFlags ||
                Res.CheckValidityPeriodForTrusted != Self.CheckValidityPeriodForTrusted ||
                Res.IgnoreCAKeyUsage != Self.IgnoreCAKeyUsage ||
                Res.IgnoreRevocationKeyUsage != Self.IgnoreRevocationKeyUsage ||
                Res.IgnoreCABasicConstraints != Self.IgnoreCABasicConstraints ||
                Res.IgnoreCANameConstraints != Self.IgnoreCANameConstraints ||
                Res.ValidateInvalidCertificates != Self.ValidateInvalidCertificates ||
                Res.ForceCompleteChainValidationForTrusted != Self.ForceCompleteChainValidationForTrusted ||
                Res.RevocationMomentGracePeriod != Self.RevocationMomentGracePeriod ||
                Res.ImplicitlyTrustSelfSignedCertificates != Self.ImplicitlyTrustSelfSignedCertificates ||
                Res.LookupCRLByNameIfDPNotPresent != Self.LookupCRLByNameIfDPNotPresent ||
                Res.SkipSubjectNameIfAltNameExists != Self.SkipSubjectNameIfAltNameExists ||
                Res.IgnoreSSLKeyUsage != Self.IgnoreSSLKeyUsage;

            return result;
        }

        /// <summary>
        /// Returns null in offline mode without looking anywhere. Otherwise the first pooled
        /// retriever whose SupportsLocation accepts the name type and location is removed from
        /// FCertificateRetrievers and returned, so a later call will not find it in the pool. If
        /// none fits, FCertRetrieverManager is asked, and it may also return null.
        /// </summary>
        protected internal SBCertRetriever.TElCustomCertificateRetriever GetCertificateRetriever(SBX509Ext.TSBGeneralName NameType, String Location)
        {
            Int32 i;
            SBCertRetriever.TElCustomCertificateRetriever lResult = null;

            if (FOfflineMode)
            {
                return lResult;
            }

            Int32 i__1 = FCertificateRetrievers.Count - 1;
            i = 0;

            if (i <= i__1)
            {
                i__1 = i__1 + 1;
                do
                {
                    if (((SBCertRetriever.TElCustomCertificateRetriever)(FCertificateRetrievers[i])).SupportsLocation(NameType, Location))
                    {
                        lResult = (SBCertRetriever.TElCustomCertificateRetriever)(FCertificateRetrievers[i]);
                        FCertificateRetrievers.RemoveAt(i);
                        break;
                    }
                    i++;
                } while (i != i__1);
            }
            if (lResult == null)
            {
                lResult = FCertRetrieverManager.FindCertificateRetrieverByLocation(NameType, Location, this);
            }
            return lResult;
        }

        /// <summary>
        /// Same lookup for OCSP clients, matched by SupportsLocation(Location) and falling back to
        /// FOCSPClientManager.
        /// </summary>
        protected internal SBOCSPClient.TElOCSPClient GetOCSPClient(String Location)
        {
            Int32 i;
            SBOCSPClient.TElOCSPClient lResult = null;

            if (FOfflineMode)
            {
                return lResult;
            }

            Int32 i__1 = FOCSPClients.Count - 1;
            i = 0;

            if (i <= i__1)
            {
                i__1 = i__1 + 1;
                do
                {
                    if (((SBOCSPClient.TElOCSPClient)(FOCSPClients[i])).SupportsLocation(Location))
                    {
                        lResult = (SBOCSPClient.TElOCSPClient)(FOCSPClients[i]);
                        FOCSPClients.RemoveAt(i);
                        break;
                    }
                    i++;
                } while (i != i__1);
            }
            if (lResult == null)
            {
                lResult = FOCSPClientManager.FindOCSPClientByLocation(Location, this);
                // Only a client obtained from the manager gets HandleOCSPCertNeeded attached here.
                // A client taken from the pool gets no new handler in this method.
                if (lResult != null)
                {
                    lResult.OnCertificateNeededEx += new SBCMSUtils.TSBCMSCertificateNeededEvent(this.HandleOCSPCertNeeded);
                }

            }
            return lResult;
        }

        /// <summary>
        /// Same lookup for CRL retrievers, matched with Supports and falling back to
        /// FCRLManager.FindCRLRetriever. Offline mode again returns null.
        /// </summary>
        protected internal SBCRLStorage.TElCustomCRLRetriever GetCRLRetriever(SBX509Ext.TSBGeneralName NameType, String Location)
        {
            Int32 i;
            SBCRLStorage.TElCustomCRLRetriever lResult = null;

            if (FOfflineMode)
            {
                return lResult;
            }

            Int32 i__1 = FCRLRetrievers.Count - 1;
            i = 0;

            if (i <= i__1)
            {
                i__1 = i__1 + 1;
                do
                {
                    if (((SBCRLStorage.TElCustomCRLRetriever)(FCRLRetrievers[i])).Supports(NameType, Location))
                    {
                        lResult = (SBCRLStorage.TElCustomCRLRetriever)(FCRLRetrievers[i]);
                        FCRLRetrievers.RemoveAt(i);
                        break;
                    }
                    i++;
                } while (i != i__1);
            }
            if (lResult == null)
            {
                lResult = FCRLManager.FindCRLRetriever(NameType, Location, this);
            }
            return lResult;
        }

        /// <summary>
        /// An assigned FLogger takes precedence; FInternalLogger is used only while FLogger is
        /// null.
        /// </summary>
        protected internal TElX509CertificateValidatorLogger GetDefaultLogger()
        {
            TElX509CertificateValidatorLogger result;

            if (FLogger != null)
            {
                result = FLogger;
            }
            else
            {
                result = FInternalLogger;
            }
            return result;
        }


        /// <summary>
        /// Parses the embedded PEM text into a certificate and adds it to FPinnedMSCTLCert. The
        /// local object is freed in the finally block whether loading succeeds or fails. The outer
        /// catch swallows every exception, so a failed load just leaves the storage without this
        /// certificate.
        /// </summary>
        protected internal void LoadPinnedMSCTLCert()
        {
            try
            {
                SBX509.TElX509Certificate cert = new SBX509.TElX509Certificate();
                try
                {
                    byte[] certBytes = SBStrUtils.__Global.StrToUTF8(
                        "-----BEGIN CERTIFICATE-----\r\n" +
                        "MIIF7TCCA9WgAwIBAgIQKMw6Jb+6RKxEmptYa0M5qjANBgkqhkiG9w0BAQsFADCB\r\n" +
                        "iDELMAkGA1UEBhMCVVMxEzARBgNVBAgTCldhc2hpbmd0b24xEDAOBgNVBAcTB1Jl\r\n" +
                        "ZG1vbmQxHjAcBgNVBAoTFU1pY3Jvc29mdCBDb3Jwb3JhdGlvbjEyMDAGA1UEAxMp\r\n" +
                        "TWljcm9zb2Z0IFJvb3QgQ2VydGlmaWNhdGUgQXV0aG9yaXR5IDIwMTAwHhcNMTAw\r\n" +
                        "NjIzMjE1NzI0WhcNMzUwNjIzMjIwNDAxWjCBiDELMAkGA1UEBhMCVVMxEzARBgNV\r\n" +
                        "BAgTCldhc2hpbmd0b24xEDAOBgNVBAcTB1JlZG1vbmQxHjAcBgNVBAoTFU1pY3Jv\r\n" +
                        "c29mdCBDb3Jwb3JhdGlvbjEyMDAGA1UEAxMpTWljcm9zb2Z0IFJvb3QgQ2VydGlm\r\n" +
                        "aWNhdGUgQXV0aG9yaXR5IDIwMTAwggIiMA0GCSqGSIb3DQEBAQUAA4ICDwAwggIK\r\n" +
                        "AoICAQC5CJ4o5OTsBk5QaLNBxXvrrraOr4G6IkQfZTRpTL5wQBfyFnvief2G7Q05\r\n" +
                        "9BuorZKQHss9do9a2bWREC48BY2KbSRU5x/tVq2DtFCcFaUXdIhZIPwIxYR202jU\r\n" +
                        "byh4zly481CQRP/jY1++oZoslhUE1gf+HoQh4EIxEcQoNpTPUKRinsnWq3EAslsM\r\n" +
                        "5pbUCiSW9f/G1bcb18u3IWKvEtyhXTfjGvsaRpjAm8DnYx8qCJMCfh5qjvKfGInk\r\n" +
                        "IoWisYRXQP/1DthvnO3iRTEBzRfpf7CBReOqIUAmoXKqp088AQV+7oNYsV4GY5li\r\n" +
                        "kXiCtw2TDCRqtBvbJ+xflQQ/k0ow9ZcYs6f5GaeTMx0ByNsiUlzXJclG+aL7h1lD\r\n" +
                        "vptisY0thkQaRqx4YX4wCfquicRBKiJmA5E5RZzHiwyoyg0v+1LqDPdjMyOd/rAf\r\n" +
                        "rWfWp1ADxgRwY7UssYZaQ7f7rvluKW4hIUEmBozJw+6wwoWTobmF2eYybEtMP9Zd\r\n" +
                        "o+W1nXfDnMBVt3QA47g4q4OXUOGaQiQdxsCjMNEaWshSNPdz8ccYHzOteuzLQWDz\r\n" +
                        "I5QgwkhFrFxRxi6AwuJ3Fb2Fh+02nZaR7gC1o3Dsn+ONgGiDdrqvXXBSIhbiZvu6\r\n" +
                        "s8XC9z4vd6bK3sGmxkhMwzdRI9Mn17hOcJbwoUR2r3jPmuFmEwIDAQABo1EwTzAL\r\n" +
                        "BgNVHQ8EBAMCAYYwDwYDVR0TAQH/BAUwAwEB/zAdBgNVHQ4EFgQU1fZWy4/oolxi\r\n" +
                        "aNE9lJBb186aGMQwEAYJKwYBBAGCNxUBBAMCAQAwDQYJKoZIhvcNAQELBQADggIB\r\n" +
                        "AKylloy/u66m9tdxh0MxVoj9HDJxWzW31PCR8q834hTx8wImBT4WFH8UurhP+4my\r\n" +
                        "sufUCcxtuVs7ZGVwZrfysVrfGgLz9VG4Z215879We+SEuSsem0CcJjT5RxiYadgc\r\n" +
                        "17bRv49hwmfEte9gQ44QGzZJ5CDKrafBsSdlCfjN9Vsq0IQz8+8f8vWcC1iTN6B1\r\n" +
                        "oN5y3mx1KmYi9YwGMFafQLkwqkB3FYLXi+zA07K9g8V3DB6urxlToE15cZ8PrzDO\r\n" +
                        "Z/nWLMwiQXoH8pdCGM5ZeRBV3m8Q5Ljag2ZAFgloI1uXLiaaArtXjMW4umliMoCJ\r\n" +
                        "nqH9wJJ8eyszGYQqY8UAaGL6n0eNmXpFOqfp7e5pQrXzgZtHVhB7/HA2hBhz6u/5\r\n" +
                        "l02eMyPdJgu6Krc/RNyDJ/+9YVkrEbfKT9vFiwwcMa4y+Pi5Qvd/3GGadrFaBOER\r\n" +
                        "PWZFtxhxvskkhdbz1LpBNF0SLSW5jaYTSG1LsAd9mZMJYYF0VyaKq2nj5NnHiMwk\r\n" +
                        "2OxSJFwevJEU4pbe6wrant1fs1vb1ILsxiBQhyVAOvvH7s3+M+Vuw4QJVQMlOcDp\r\n" +
                        "NV1lMaj2v6AJzSnHszYyLtyV84PBWs+LjfbqsyH4pO0eMQ62TBGrYAukEiMiF6M2\r\n" +
                        "ZIKRBBLgq28ey1AFYbRA/1mGcdHVM2l8qXOKONdkDPFp\r\n" +
                        "-----END CERTIFICATE-----\r\n");
                    // The whole UTF-8 buffer is parsed from offset 0, the length falls back to 0
                    // if the conversion gives null, and an empty password is passed.
                    cert.LoadFromBufferPEM(certBytes, 0, (certBytes != null) ? certBytes.Length : 0, "");
                    FPinnedMSCTLCert.Add(cert, false);
                }
                finally
                {
                    Object TempTemp = cert;
                    SBUtils.__Global.FreeAndNil(ref TempTemp);
                    cert = (SBX509.TElX509Certificate)TempTemp;
                }
            }
            catch (Exception )
            {
            }
        }


        /// <summary>
        /// Stores one validation outcome in the shared cache under its write lock. cvStorageError
        /// and cvChainUnvalidated outcomes are never cached. A certificate already cached gets an
        /// extra result object built from this validator, carrying the moment, validity and reason;
        /// an unknown certificate is added as a new entry.
        /// </summary>
        protected internal void AddCertificateToCache(SBX509.TElX509Certificate Certificate, DateTime ValidityMoment, SBX509.TSBCertificateValidity Validity, Int32 Reason)
        {
            if (Validity == SBX509.TSBCertificateValidity.cvStorageError || Validity == SBX509.TSBCertificateValidity.cvChainUnvalidated)
            {
                return;
            }

            // Despite its F prefix this is a local holding the shared cache from __Global, not a
            // field.
            TElCacheCertStorage FCertificateCache = __Global.GetCertificateCache();
            FCertificateCache.BeginWrite();
            try
            {
                Int32 idx = FCertificateCache.IndexOf(Certificate);
                if (idx >= 0)
                {
                    TElX509CachedCertificate CachedCert = (TElX509CachedCertificate)(FCertificateCache[idx]);
                    TElX509CertificateValidationResult Res = new TElX509CertificateValidationResult(this);
                    Res.LastValidatedTime = ValidityMoment;
                    Res.Validity = Validity;
                    Res.Reason = Reason;
                    // A negative index means the cached entry did not take the result, so it is
                    // still owned here and is freed. Otherwise the cached entry keeps it.
                    if (CachedCert.AddValidationResult(Res) < 0)
                    {
                        Object TempTemp = Res;
                        SBUtils.__Global.FreeAndNil(ref TempTemp);
                        Res = (TElX509CertificateValidationResult)TempTemp;
                    }
                }
                else
                {
                    FCertificateCache.Add(Certificate, ValidityMoment, Validity, Reason, this);
                }
            }
            finally
            {
                // EndWrite sits in finally so the lock is released even when IndexOf, Add or
                // AddValidationResult throws.
                FCertificateCache.EndWrite();
            }
        }

        /// <summary>
        /// Same steps as AddCertificateToCache, but writes to a caller-supplied cache and does
        /// nothing when Cache is null. PersistentiateInterimCache later merges such a cache into
        /// the shared one.
        /// </summary>
        protected internal void AddCertificateToInterimCache(TElCacheCertStorage Cache, SBX509.TElX509Certificate Certificate, DateTime ValidityMoment, SBX509.TSBCertificateValidity Validity, Int32 Reason)
        {
            if (Validity == SBX509.TSBCertificateValidity.cvStorageError || Validity == SBX509.TSBCertificateValidity.cvChainUnvalidated)
            {
                return;
            }
            if(Cache == null)
            {
                return;
            }
            Cache.BeginWrite();
            try
            {
                Int32 idx = Cache.IndexOf(Certificate);
                if (idx >= 0)
                {
                    TElX509CachedCertificate CachedCert = (TElX509CachedCertificate)(Cache[idx]);
                    TElX509CertificateValidationResult Res = new TElX509CertificateValidationResult(this);
                    Res.LastValidatedTime = ValidityMoment;
                    Res.Validity = Validity;
                    Res.Reason = Reason;
                    if (CachedCert.AddValidationResult(Res) < 0)
                    {
                        Object TempTemp = Res;
                        SBUtils.__Global.FreeAndNil(ref TempTemp);
                        Res = (TElX509CertificateValidationResult)TempTemp;
                    }
                }
                else
                {
                    Cache.Add(Certificate, ValidityMoment, Validity, Reason, this);
                }
            }
            finally
            {
                Cache.EndWrite();
            }
        }

        /// <summary>
        /// Merges an interim cache into the shared cache. The shared cache is write-locked first
        /// and the interim one read-locked inside it, and both are released in reverse order in
        /// finally blocks. Only the first result, ToCacheCert[0], of each interim entry is carried
        /// over, and entries with no results are skipped. Cache must not be null, because it is
        /// used without a check.
        /// </summary>
        protected internal void PersistentiateInterimCache(TElCacheCertStorage Cache)
        {
            TElCacheCertStorage FCertificateCache = __Global.GetCertificateCache();
            FCertificateCache.BeginWrite();
            try
            {
                Cache.BeginRead();
                try
                {
                	TElX509CachedCertificate CachedCert;
                	TElX509CachedCertificate ToCacheCert;
                	Int32 idx;
                    Int32 i = 0;     /* index var */
                    Int32 i__1 = Cache.Count - 1;

                    if (i <= i__1)
                    {
                        i__1 = i__1 + 1;
                        do
                        {
                            {

                                 ToCacheCert = (TElX509CachedCertificate)(Cache[i]);
                                // An entry with zero results has no [0] to copy, so it is skipped.
                                if (ToCacheCert.ValidationResultCount >= 1)
                                {
                                    idx = FCertificateCache.IndexOf(ToCacheCert);
                                    if (idx >= 0)
                                    {
                                        CachedCert = (TElX509CachedCertificate)(FCertificateCache[idx]);
                                        // A new result object is filled with the interim result's
                                        // time, validity and reason. The interim entry keeps its
                                        // own results and is not changed.
                                        TElX509CertificateValidationResult Res = new TElX509CertificateValidationResult(this);
                                        Res.LastValidatedTime = ToCacheCert[0].LastValidatedTime;
                                        Res.Validity = ToCacheCert[0].Validity;
                                        Res.Reason = ToCacheCert[0].Reason;
                                        if (CachedCert.AddValidationResult(Res) < 0)
                                        {
                                            Object TempTemp1 = Res;
                                            SBUtils.__Global.FreeAndNil(ref TempTemp1);
                                            Res = (TElX509CertificateValidationResult)TempTemp1;
                                        }
                                    }
                                    else
                                    {
                                        // An unknown certificate enters the shared cache with the
                                        // values of its first interim result.
                                        FCertificateCache.Add(
                                            ToCacheCert,
                                            ToCacheCert[0].LastValidatedTime,
                                            ToCacheCert[0].Validity,
                                            ToCacheCert[0].Reason,
                                            this);
                                    }
                                }

                            }
                            i++;
                        } while (i != i__1);
                    }
                }
                finally
                {
                    Cache.EndRead();
                }
            }
            finally
            {
                FCertificateCache.EndWrite();
            }
        }

        /// <summary>
        /// Looks up a reusable cached outcome for Certificate at ValidityMoment, under the shared
        /// cache's read lock. It returns false when the certificate is not cached or the moment
        /// lies outside its ValidFrom..ValidTo period. On true, Validity and Reason hold the cached
        /// outcome.
        /// </summary>
        protected internal Boolean IsCertificateInCache(SBX509.TElX509Certificate Certificate, DateTime ValidityMoment, ref SBX509.TSBCertificateValidity Validity, ref Int32 Reason)
        {
            TElX509CertificateValidator Self = this;

            TElCacheCertStorage FCertificateCache = __Global.GetCertificateCache();
            FCertificateCache.BeginRead();
            try
            {
            	TElX509CachedCertificate CachedCert;
            	TElX509CertificateValidationResult ValRes;
            	Int32 idx;
            	Int32 idxVal;
            	Int32 i;
                Boolean result = false;

                idx = FCertificateCache.IndexOf(Certificate);
                if (idx >= 0)
                {
                    CachedCert = (TElX509CachedCertificate)(FCertificateCache[idx]);
                    // Both bounds are inclusive: ValidFrom <= moment <= ValidTo. A moment exactly
                    // at ValidTo still passes.
                    result = SBUtils.__Global.DateTimeCompare(CachedCert.ValidFrom, ValidityMoment) <= 0 && !(SBUtils.__Global.DateTimeCompare(ValidityMoment, CachedCert.ValidTo) > 0);

                    if (!result)
                    {
                        return result;
                    }

                    // A permanently invalid or revoked certificate keeps its cached result whatever the current settings are
                    if (CachedCert.IsPermanentlyInvalid() || CachedCert.IsRevoked(ValidityMoment))
                    {
                        // The first stored result is reported as is, not one matched against the
                        // current settings.
                        Validity = CachedCert[0].Validity;
                        Reason = CachedCert[0].Reason;
                        return true;
                    }


                    idxVal = -1;

                    // Not all validation results are suitable, search for first which is
                    Int32 i__1 = CachedCert.ValidationResultCount - 1;
                    i = 0;

                    if (i <= i__1)
                    {
                        i__1 = i__1 + 1;
                        do
                        {
                            // The first result recorded under the same general settings wins, and
                            // later results are not examined.
                            if (!Self.ValidationParametersChanged(CachedCert[i]))
                            {
                                idxVal = i;
                                break;
                            }
                            i++;
                        } while (i != i__1);
                    }

                    // No result matches the current settings, so the caller has to validate again.
                    // Validity and Reason are not touched on this path.
                    if (idxVal < 0)
                    {
                        return false;
                    }

                    // We now have validation result which is checked for match against all current validation settings
                    ValRes = CachedCert[idxVal];
                    // These are written before the freshness check below, so they can change even
                    // when the method then returns false.
                    Validity = ValRes.Validity;
                    Reason = ValRes.Reason;

                    // The condition is true when CheckCRL or CheckOCSP is set, and otherwise
                    // equals MandatoryRevocationCheck. When revocation checking is active in this
                    // sense, the cached result must have had it active too.
                    if (!(!Self.CheckCRL ? Self.CheckOCSP : true) ? Self.MandatoryRevocationCheck : true)
                    {
                        if (!(!ValRes.CheckCRL ? ValRes.CheckOCSP : true) ? ValRes.MandatoryRevocationCheck : true)
                        {

                            // Fresh means LastValidatedTime is set and the moment lies in
                            // [LastValidatedTime, LastValidatedTime + FCacheValidityTime ms) or
                            // before LastValidatedTime. For example, with a last validation at
                            // 10:00:00 and FCacheValidityTime 60000, both 10:00:30 and 09:59:00
                            // pass but 10:01:00 fails. On this path the revocation settings must
                            // also be unchanged.
                            result = !SBUtils.__Global.IsEmptyDateTime(ValRes.LastValidatedTime) &&
                                            ((SBUtils.__Global.DateTimeCompare(ValidityMoment, ValRes.LastValidatedTime) >= 0 && SBUtils.__Global.DateTimeCompare(ValidityMoment, SBUtils.__Global.DateTimeAddMillis(ValRes.LastValidatedTime, FCacheValidityTime)) < 0) ||
                                             SBUtils.__Global.DateTimeCompare(ValidityMoment, ValRes.LastValidatedTime) < 0) &&
                                                        (!Self.RevocationBasedValidationParametersChanged(ValRes));

                            // Now check if the cached result is still good time-wise
                        }
                        else
                        {
                            // The current settings want revocation checking, but the cached result
                            // was produced without it, so it cannot stand in.
                            result = false;
                        }
                    }
                    else
                    {
                        // With no revocation checking now, only freshness applies, and the
                        // revocation settings stored with the result are ignored.
                        result = !SBUtils.__Global.IsEmptyDateTime(ValRes.LastValidatedTime) &&
                                              ((SBUtils.__Global.DateTimeCompare(ValidityMoment, ValRes.LastValidatedTime) >= 0 && SBUtils.__Global.DateTimeCompare(ValidityMoment, SBUtils.__Global.DateTimeAddMillis(ValRes.LastValidatedTime, FCacheValidityTime)) < 0) ||
                                               SBUtils.__Global.DateTimeCompare(ValidityMoment, ValRes.LastValidatedTime) < 0);
                    }
                }

                return result;
            }
            finally
            {
                // EndRead is in finally so the read lock is released on the early returns inside
                // try as well.
                FCertificateCache.EndRead();
            }
        }

		#region Internal Variables

		protected internal DateTime FCurrentValidityMoment;
		protected internal Boolean FCacheValidationResults;

		/// <summary>
		/// Pools searched by the Get methods. A matching entry is removed from its pool when handed
		/// out, and the Delete methods free whatever remains.
		/// </summary>
		protected internal SBLists.ArrayList FCRLRetrievers;
		protected internal SBLists.ArrayList FOCSPClients;
		protected internal SBLists.ArrayList FCertificateRetrievers;

		/// <summary>
		/// Owned storages freed and set to null in DeleteStorages.
		/// </summary>
		protected internal SBCustomCertStorage.TElMemoryCertStorage FChainCertificates;
		protected internal SBCustomCertStorage.TElMemoryCertStorage FCachedCACertificates;
		/// <summary>
		/// These lists are emptied through their Clear methods and then freed in DeleteStorages.
		/// </summary>
		protected internal SBLists.ArrayList FTrustedCertificates;
		protected internal SBLists.ArrayList FBlockedCertificates;
		protected internal SBLists.ArrayList FKnownCertificates;
		protected internal SBLists.ArrayList FKnownCRLs;
		protected internal SBLists.ArrayList FKnownOCSPResponses;

		/// <summary>
		/// Record of items used in a validation, filled by the AddUsed methods and emptied by
		/// ClearUsedValidationInfo. Of the three, only the OCSP list owns its entries.
		/// </summary>
		protected internal SBCustomCertStorage.TElMemoryCertStorage FUsedCertificates;
		protected internal SBCRLStorage.TElMemoryCRLStorage FUsedCRLs;
		protected internal SBLists.ArrayList FUsedOCSPResponses;

		protected internal SBCustomCertStorage.TElMemoryCertStorage FAcquiredTrustedCertificates;

		protected internal SBStringList.TElStringList FIgnoredCAURLList;

		protected internal SBCustomCertStorage.TElCustomCertStorage FWinStorageTrust;
		protected internal SBCustomCertStorage.TElCustomCertStorage FWinStorageCA;
		protected internal SBCustomCertStorage.TElCustomCertStorage FWinStorageBlocked;
		protected internal Boolean FUseSystemStorages;
		protected internal Boolean FIgnoreSystemTrust;
		protected internal Int32 FSystemStoreFlags;

		protected internal SBCustomCertStorage.TElCustomCertStorage FAppleStorageCA;
		protected internal SBCustomCertStorage.TElCustomCertStorage FAppleStorageTrust;
		protected internal Int32 FLastEvResult;
		protected internal Int32 FIsAppleKeychainIOSFlag;

		protected internal SBCustomCertStorage.TElCustomCertStorage FNetStdStorageTrust;
		protected internal SBCustomCertStorage.TElCustomCertStorage FNetStdStorageCA;
		protected internal SBCustomCertStorage.TElCustomCertStorage FNetStdStorageBlocked;

		/// <summary>
		/// Asked for a retriever or client only when no pooled one supports the location and
		/// offline mode is off.
		/// </summary>
		protected internal SBCRLStorage.TElCRLManager FCRLManager;
		protected internal SBOCSPClient.TElOCSPClientManager FOCSPClientManager;
		protected internal SBCertRetriever.TElCertificateRetrieverManager FCertRetrieverManager;

		/// <summary>
		/// Together with FMandatoryRevocationCheck, these decide whether IsCertificateInCache also
		/// requires matching revocation settings.
		/// </summary>
		protected internal Boolean FCheckOCSP;
		protected internal Boolean FCheckCRL;

        protected internal TSBCACertificateRetrievedEvent FOnCACertificateRetrieved;
		protected internal TSBCRLRetrievedEvent FOnCRLRetrieved;
		protected internal TSBCRLNeededEvent FOnCRLNeeded;
		protected internal TSBBeforeCertificateRetrieverUseEvent FOnBeforeCertificateRetrieverUse;
		protected internal TSBBeforeCRLRetrieverUseEvent FOnBeforeCRLRetrieverUse;
		protected internal TSBBeforeOCSPClientUseEvent FOnBeforeOCSPClientUse;
		protected internal TSBBeforeCertificateProcessingEvent FOnBeforeCertificateProcessing;
		protected internal TSBAfterCertificateProcessingEvent FOnAfterCertificateProcessing;
		protected internal TSBBeforeCertificateValidationEvent FOnBeforeCertificateValidation;
        protected internal TSBAfterCertificateValidationEvent FOnAfterCertificateValidation;
        protected internal TSBCACertificateNeededEvent FOnCACertificateNeeded;
        protected internal TSBCACertificateFoundEvent FOnCACertificateFound;
        protected internal TSBAfterCRLUseEvent FOnAfterCRLUse;
        protected internal TSBAfterOCSPResponseUseEvent FOnAfterOCSPResponseUse;
        protected internal TSBOCSPResponseSignerValidEvent FOnOCSPResponseSignerValid;
        protected internal TSBCertificateValidatorCRLErrorEvent FOnCRLError;
        protected internal TSBCertificateValidatorOCSPErrorEvent FOnOCSPError;
        protected internal TSBCertificateFoundInCacheEvent FOnCertificateFoundInCache;
        protected internal TSBCertificateRevocationInfoEvent FOnCertificateRevocationInfo;

        protected internal TSBWeakAlgorithmHandlingMode FWeakAlgorithmHandlingMode;
		protected internal Boolean FCheckStrongAlgorithmForTrusted;
		protected internal Boolean FValidateInvalidCertificates;
		protected internal Boolean FCheckValidityPeriodForTrusted;
		protected internal Boolean FIgnoreCAKeyUsage;
		protected internal Boolean FIgnoreRevocationKeyUsage;
		protected internal Boolean FIgnoreSSLKeyUsage;
		protected internal Boolean FIgnoreBadOCSPChains;
		protected internal Boolean FIgnoreCABasicConstraints;
		protected internal Boolean FIgnoreCANameConstraints;
		protected internal Boolean FIgnoreCRLIssuerKeyID;
		protected internal Boolean FIgnoreCertIssuerKeyID;
		protected internal Boolean FIgnoreOCSPNoCheckExtension;
		protected internal Boolean FMandatoryCRLCheck;
		protected internal Boolean FMandatoryOCSPCheck;
		protected internal Boolean FMandatoryRevocationCheck;
		protected internal Boolean FForceCompleteChainValidationForTrusted;
		protected internal Boolean FForceRevocationCheckForRoot;
		/// <summary>
		/// When true, the three Get methods return null without consulting pools or managers.
		/// </summary>
		protected internal Boolean FOfflineMode;
		protected internal Int32 FRevocationMomentGracePeriod;
		protected internal Boolean FImplicitlyTrustSelfSignedCertificates;
		protected internal Boolean FPromoteLongOCSPResponses;
		protected internal TSBX509RevocationCheckPreference FRevocationCheckPreference;
		protected internal Boolean FLookupCRLByNameIfDPNotPresent;
		protected internal Boolean FSkipSubjectNameIfAltNameExists;

		/// <summary>
		/// GetDefaultLogger returns this when set, and FInternalLogger otherwise.
		/// </summary>
		protected internal TElX509CertificateValidatorLogger FLogger;
		protected internal TElX509CertificateValidatorLogger FInternalLogger;
		protected internal TSBX509CrossCertificationValidationStrategy FCrossCertificationValidationStrategy;
		protected internal Int32 FMaxValidationTime;
		protected internal UInt32 FValidationStart;
		/// <summary>
		/// Freshness window in milliseconds, added to a cached result's LastValidatedTime in
		/// IsCertificateInCache.
		/// </summary>
		protected internal Int32 FCacheValidityTime;

		protected internal SBStringList.TElStringList FKnownCTLs;
		protected internal Boolean FUseMicrosoftCTL;
		/// <summary>
		/// Filled by LoadPinnedMSCTLCert; it stays empty if that load fails.
		/// </summary>
		protected internal SBCustomCertStorage.TElMemoryCertStorage FPinnedMSCTLCert;
		protected internal SBStringList.TElStringList FAllowedNestedSubdomainRoots;

		protected internal Boolean FUseOCSPAlgorithmFallback;

		#endregion
	}
}
