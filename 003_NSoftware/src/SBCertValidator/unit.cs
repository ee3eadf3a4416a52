/*
 * Holds the module-wide state and helpers for certificate validation: enum aliases, validator
 * error codes, system-store flags and three process-wide singletons (the certificate cache, the
 * validator template and the CTL manager). Each getter creates its object on first use under
 * SBUtils' global lock and registers it with RegisterGlobalObject, and later calls return that
 * same instance. When G_UseSharedSystemStorages is set, the validator template also loads system
 * certificate stores at creation. The remaining internal functions build strings for trace output.
 */
using System;

namespace SBCertValidator
{
    using SBX509;
    using SBCustomCertStorage;

	public class __Global
	{
		/// <summary>
		/// Each alias has the same value as the enum member it names, so the two are
		/// interchangeable in comparisons and switches.
		/// </summary>
		public const TSBRevocationInfoSource risCRL = TSBRevocationInfoSource.risCRL;

		public const TSBRevocationInfoSource risOCSP = TSBRevocationInfoSource.risOCSP;

		public const TSBX509RevocationCheckPreference rcpPreferCRL = TSBX509RevocationCheckPreference.rcpPreferCRL;

		public const TSBX509RevocationCheckPreference rcpPreferOCSP = TSBX509RevocationCheckPreference.rcpPreferOCSP;

		public const TSBX509RevocationCheckPreference rcpCheckBoth = TSBX509RevocationCheckPreference.rcpCheckBoth;

		public const TSBX509CrossCertificationValidationStrategy csvsOptimistic = TSBX509CrossCertificationValidationStrategy.csvsOptimistic;

		public const TSBX509CrossCertificationValidationStrategy csvsPessimistic = TSBX509CrossCertificationValidationStrategy.csvsPessimistic;

		public const TSBX509CrossCertificationValidationStrategy csvsSmart = TSBX509CrossCertificationValidationStrategy.csvsSmart;

		public const TSBX509CrossCertificationValidationStrategy csvsNoCrossCertification = TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification;

		public const TSBWeakAlgorithmHandlingMode wahIgnore = TSBWeakAlgorithmHandlingMode.wahIgnore;

		public const TSBWeakAlgorithmHandlingMode wahWarning = TSBWeakAlgorithmHandlingMode.wahWarning;

		public const TSBWeakAlgorithmHandlingMode wahError = TSBWeakAlgorithmHandlingMode.wahError;

		/// <summary>
		/// Error codes are grouped by source: CRL codes count up from 1000, OCSP codes from 2000
		/// and CTL codes from 2100. For example, SB_VALIDATOR_CRL_ERROR_CERT_REVOKED is 1000 + 5 =
		/// 1005, and the OCSP codes end at 2005, below the CTL base.
		/// </summary>
		public const int SB_VALIDATOR_CRL_ERROR_BASE = 1000;

		public const int SB_VALIDATOR_OCSP_ERROR_BASE = 2000;

		public const int SB_VALIDATOR_CTL_ERROR_BASE = 2100;

		public const int SB_VALIDATOR_CRL_ERROR_VALIDATION_FAILED = 1001;

		public const int SB_VALIDATOR_CRL_ERROR_NO_RETRIEVER = 1002;

		public const int SB_VALIDATOR_CRL_ERROR_RETRIEVER_FAILED = 1003;

		public const int SB_VALIDATOR_CRL_ERROR_NO_CRLS_RETRIEVED = 1004;

		public const int SB_VALIDATOR_CRL_ERROR_CERT_REVOKED = 1005;

		public const int SB_VALIDATOR_OCSP_ERROR_VALIDATION_FAILED = 2001;

		public const int SB_VALIDATOR_OCSP_ERROR_NO_CLIENT = 2002;

		public const int SB_VALIDATOR_OCSP_ERROR_CLIENT_FAILED = 2003;

		public const int SB_VALIDATOR_OCSP_ERROR_INVALID_RESPONSE = 2004;

		public const int SB_VALIDATOR_OCSP_ERROR_CERT_REVOKED = 2005;

		public const int SB_VALIDATOR_CTL_ERROR_FAILED_TO_LOAD_CTL = 2101;

		/// <summary>
		/// Read only when the validator template is first created, so changing it after
		/// GetCertificateValidatorTpl has run neither loads nor drops stores of the existing
		/// template.
		/// </summary>
		public static bool G_UseSharedSystemStorages = true;

		public static bool G_IgnoreExpiredMSCTLSigningCert = false;

		/// <summary>
		/// Each store flag is a separate bit (1, 2, 4, 8), so they can be OR-ed and tested back
		/// with a mask, e.g. SB_SYSTEMSTORE_WINDOWS | SB_SYSTEMSTORE_LINUX = 9.
		/// </summary>
		public const int SB_SYSTEMSTORE_WINDOWS = 1;

		public const int SB_SYSTEMSTORE_APPLE = 2;

		public const int SB_SYSTEMSTORE_JAVA = 4;

		public const int SB_SYSTEMSTORE_LINUX = 8;

		internal const string SB_CTL_MICROSOFT = "http://ctldl.windowsupdate.com/msdownload/update/v3/static/trustedr/en/";

		internal const string SB_CTL_MICROSOFT_ROOT = ("-----BEGIN CERTIFICATE-----\r\n"
            + "MIIF7TCCA9WgAwIBAgIQKMw6Jb+6RKxEmptYa0M5qjANBgkqhkiG9w0BAQsFADCB\r\n"
            + "iDELMAkGA1UEBhMCVVMxEzARBgNVBAgTCldhc2hpbmd0b24xEDAOBgNVBAcTB1Jl\r\n"
            + "ZG1vbmQxHjAcBgNVBAoTFU1pY3Jvc29mdCBDb3Jwb3JhdGlvbjEyMDAGA1UEAxMp\r\n"
            + "TWljcm9zb2Z0IFJvb3QgQ2VydGlmaWNhdGUgQXV0aG9yaXR5IDIwMTAwHhcNMTAw\r\n"
            + "NjIzMjE1NzI0WhcNMzUwNjIzMjIwNDAxWjCBiDELMAkGA1UEBhMCVVMxEzARBgNV\r\n"
            + "BAgTCldhc2hpbmd0b24xEDAOBgNVBAcTB1JlZG1vbmQxHjAcBgNVBAoTFU1pY3Jv\r\n"
            + "c29mdCBDb3Jwb3JhdGlvbjEyMDAGA1UEAxMpTWljcm9zb2Z0IFJvb3QgQ2VydGlm\r\n"
            + "aWNhdGUgQXV0aG9yaXR5IDIwMTAwggIiMA0GCSqGSIb3DQEBAQUAA4ICDwAwggIK\r\n"
            + "AoICAQC5CJ4o5OTsBk5QaLNBxXvrrraOr4G6IkQfZTRpTL5wQBfyFnvief2G7Q05\r\n"
            + "9BuorZKQHss9do9a2bWREC48BY2KbSRU5x/tVq2DtFCcFaUXdIhZIPwIxYR202jU\r\n"
            + "byh4zly481CQRP/jY1++oZoslhUE1gf+HoQh4EIxEcQoNpTPUKRinsnWq3EAslsM\r\n"
            + "5pbUCiSW9f/G1bcb18u3IWKvEtyhXTfjGvsaRpjAm8DnYx8qCJMCfh5qjvKfGInk\r\n"
            + "IoWisYRXQP/1DthvnO3iRTEBzRfpf7CBReOqIUAmoXKqp088AQV+7oNYsV4GY5li\r\n"
            + "kXiCtw2TDCRqtBvbJ+xflQQ/k0ow9ZcYs6f5GaeTMx0ByNsiUlzXJclG+aL7h1lD\r\n"
            + "vptisY0thkQaRqx4YX4wCfquicRBKiJmA5E5RZzHiwyoyg0v+1LqDPdjMyOd/rAf\r\n"
            + "rWfWp1ADxgRwY7UssYZaQ7f7rvluKW4hIUEmBozJw+6wwoWTobmF2eYybEtMP9Zd\r\n"
            + "o+W1nXfDnMBVt3QA47g4q4OXUOGaQiQdxsCjMNEaWshSNPdz8ccYHzOteuzLQWDz\r\n"
            + "I5QgwkhFrFxRxi6AwuJ3Fb2Fh+02nZaR7gC1o3Dsn+ONgGiDdrqvXXBSIhbiZvu6\r\n"
            + "s8XC9z4vd6bK3sGmxkhMwzdRI9Mn17hOcJbwoUR2r3jPmuFmEwIDAQABo1EwTzAL\r\n"
            + "BgNVHQ8EBAMCAYYwDwYDVR0TAQH/BAUwAwEB/zAdBgNVHQ4EFgQU1fZWy4/oolxi\r\n"
            + "aNE9lJBb186aGMQwEAYJKwYBBAGCNxUBBAMCAQAwDQYJKoZIhvcNAQELBQADggIB\r\n"
            + "AKylloy/u66m9tdxh0MxVoj9HDJxWzW31PCR8q834hTx8wImBT4WFH8UurhP+4my\r\n"
            + "sufUCcxtuVs7ZGVwZrfysVrfGgLz9VG4Z215879We+SEuSsem0CcJjT5RxiYadgc\r\n"
            + "17bRv49hwmfEte9gQ44QGzZJ5CDKrafBsSdlCfjN9Vsq0IQz8+8f8vWcC1iTN6B1\r\n"
            + "oN5y3mx1KmYi9YwGMFafQLkwqkB3FYLXi+zA07K9g8V3DB6urxlToE15cZ8PrzDO\r\n"
            + "Z/nWLMwiQXoH8pdCGM5ZeRBV3m8Q5Ljag2ZAFgloI1uXLiaaArtXjMW4umliMoCJ\r\n"
            + "nqH9wJJ8eyszGYQqY8UAaGL6n0eNmXpFOqfp7e5pQrXzgZtHVhB7/HA2hBhz6u/5\r\n"
            + "l02eMyPdJgu6Krc/RNyDJ/+9YVkrEbfKT9vFiwwcMa4y+Pi5Qvd/3GGadrFaBOER\r\n"
            + "PWZFtxhxvskkhdbz1LpBNF0SLSW5jaYTSG1LsAd9mZMJYYF0VyaKq2nj5NnHiMwk\r\n"
            + "2OxSJFwevJEU4pbe6wrant1fs1vb1ILsxiBQhyVAOvvH7s3+M+Vuw4QJVQMlOcDp\r\n"
            + "NV1lMaj2v6AJzSnHszYyLtyV84PBWs+LjfbqsyH4pO0eMQ62TBGrYAukEiMiF6M2\r\n"
            + "ZIKRBBLgq28ey1AFYbRA/1mGcdHVM2l8qXOKONdkDPFp\r\n"
            + "-----END CERTIFICATE-----\r\n");

		internal const string SFailedToLoadCTL = "Failed to load CTL";

		/// <summary>
		/// Singletons filled by the getters below; each stays null until its getter is first
		/// called.
		/// </summary>
		internal static TElX509CertificateValidator G_CertValidatorTpl;

		internal static TElCTLManager G_CTLManager;

		internal static TElCacheCertStorage G_CertCache;

		public static TElCacheCertStorage GetCertificateCache()
		{
			// The unlocked check lets every call after the first skip the global lock.
			if (G_CertCache == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					// Checked again under the lock because another thread may have created the
					// cache while this one waited; without this check a second cache would be
					// created and registered, replacing the first.
					if (G_CertCache == null)
					{
						G_CertCache = new TElCacheCertStorage();
						SBUtils.__Global.RegisterGlobalObject(G_CertCache);
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
			TElCacheCertStorage Result = G_CertCache;
			return Result;
		}

		public static TElX509CertificateValidator GetCertificateValidatorTpl()
		{
			// The lock is always taken, so another thread waits until the template's system stores
			// are loaded. Loading them calls back here on the same thread, which re-enters the lock
			// and gets the template already assigned.
			SBUtils.__Global.AcquireGlobalLock();
			try
			{
				if (G_CertValidatorTpl == null)
				{
					G_CertValidatorTpl = new TElX509CertificateValidator();
					SBUtils.__Global.RegisterGlobalObject(G_CertValidatorTpl);
					if (G_UseSharedSystemStorages)
					{
						// Any exception from loading stores is swallowed, so the template is
						// returned with whatever stores did load. Because the template is no
						// longer null, the loading is not retried on later calls.
						try
						{
                            // Windows, Apple and .NET Standard stores load in this order inside
                            // one try, so a failure in one skips those after it.
                            G_CertValidatorTpl.InitializeWinStorages();
                            G_CertValidatorTpl.InitializeAppleStorages();                              
                            G_CertValidatorTpl.InitializeNetStandardStorages();                                
						}
						catch (Exception)
						{
						}
					}
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseGlobalLock();
			}
			TElX509CertificateValidator Result = G_CertValidatorTpl;
			return Result;
		}

		public static TElCTLManager GetCTLManager()
		{
            // Same double-checked creation as GetCertificateCache, applied to the shared CTL
            // manager.
            if (G_CTLManager == null)
			{
				SBUtils.__Global.AcquireGlobalLock();
				try
				{
					if (G_CTLManager == null)
					{
						G_CTLManager = new TElCTLManager();
						SBUtils.__Global.RegisterGlobalObject(G_CTLManager);
					}
				}
				finally
				{
					SBUtils.__Global.ReleaseGlobalLock();
				}
			}
			TElCTLManager Result = G_CTLManager;
			return Result;
        }

		internal static string DateTimeToStr(System.DateTime D)
		{
			// Uses DateTime.ToString(), so the text follows the current culture's date and time
			// format.
			string Result = D.ToString();
			return Result;
		}

		internal static string BoolToStr(bool B, bool Dummy)
		{
			// Gives "True" or "False" from Boolean.ToString().
			string Result = B.ToString();
			return Result;
		}

		internal static string GetCertIdentifierForLogger(TElX509Certificate Cert, bool MoreDetails)
		{
			string Result;
			// A null certificate gives the fixed text <NULL> instead of throwing, so callers can
			// pass an optional certificate straight to the logger.
			if (Cert != null)
			{
				// The basic form is the subject DN followed by the certificate's SHA-1 digest,
				// turned into a byte array and passed to BeautifyBinaryString with ':' as the
				// separator.
				Result = Cert.SubjectRDN.SaveToDNString() + ", hash: " + SBUtils.__Global.BeautifyBinaryString(SBUtils.__Global.BinaryToString(SBUtils.__Global.DigestToByteArray160(Cert.GetHashSHA1())), ':');
				// MoreDetails appends the issuer DN, the serial number with the same ':'
				// formatting, and the ValidFrom and ValidTo dates.
				if (MoreDetails)
				{
					Result = Result + ", issuer: " + Cert.IssuerRDN.SaveToDNString() + 
                        ", s/n: " + SBUtils.__Global.BeautifyBinaryString(SBUtils.__Global.BinaryToString(Cert.SerialNumber), ':') +
                        ", valid from " + SBUtils.__Global.DateToString(Cert.ValidFrom) + " to " + SBUtils.__Global.DateToString(Cert.ValidTo);
				}
			}
			else
			{
				Result = "<NULL>";
			}
			return Result;
		}

		internal static string CrossCertificationValidationStrategyToStr(TSBX509CrossCertificationValidationStrategy Strategy)
		{
			string Result;
			switch (Strategy)
			{
				case TSBX509CrossCertificationValidationStrategy.csvsOptimistic : 
					Result = "Optimistic";
					break;
				case TSBX509CrossCertificationValidationStrategy.csvsPessimistic : 
					Result = "Pessimistic";
					break;
				case TSBX509CrossCertificationValidationStrategy.csvsSmart : 
					Result = "Smart";
					break;
				case TSBX509CrossCertificationValidationStrategy.csvsNoCrossCertification : 
					Result = "No Cross Certification";
					break;
				// Any value outside the four listed strategies maps to "Unknown" rather than
				// throwing.
				default: 
					Result = "Unknown";
					break;
			}
			return Result;
		}
	}

    /// <summary>
    /// Derives from __Global without adding members, so Unit.X and __Global.X name the same static
    /// member.
    /// </summary>
    public class Unit : __Global
    {

    }
}
