using SBCustomCertStorage;
using SBCRLStorage;
using SBOCSPStorage;
using SBX509;

namespace SecureBlackbox
{
	/// <summary>Code/name conversions of the readable CAdES verifier, on the glue's (sbx200kj).</summary>
	public static class ConversionUtils
	{
		/// <summary>The name of a digest algorithm code (SHA256 ...).</summary>
		public static string HashAlgorithmToName(int algorithm)
		{
			return sbx200kj.d(algorithm);
		}

		/// <summary>The name of a public key algorithm code (RSA, ECDSA ...).</summary>
		public static string PublicKeyAlgorithmToName(int algorithm)
		{
			return sbx200kj.f(algorithm);
		}

		/// <summary>A certificate validator's result as the component's ChainValidity code.</summary>
		public static int CSVToCADESValidity(TSBCertificateValidity validity)
		{
			return sbx200kj.a(validity);
		}

		/// <summary>A certificate validator's reason flags as the component's chain validation details.</summary>
		public static int CSVReasonToCADESCompatibilityError(int reason)
		{
			return sbx200kj.q(reason);
		}
	}

	/// <summary>The component lists filled from the engine's storages (the glue's sbx200kk).</summary>
	public static class StorageUtils
	{
		public static void ExtractCertificatesFromCertStorage(TElCustomCertStorage storage, sbx200u list, bool clear)
		{
			sbx200kk.a(storage, list, clear);
		}

		public static void ExtractCRLListFromCRLStorage(TElCustomCRLStorage storage, NSoftware.SecureBlackbox.LightChange.sbx200ac list, bool clear)
		{
			sbx200kk.a(storage, list, clear);
		}

		public static void ExtractOCSPsFromOCSPStorage(TElOCSPResponseStorage storage, NSoftware.SecureBlackbox.LightChange.sbx200ad list, bool clear)
		{
			sbx200kk.a(storage, list, clear);
		}
	}

	/// <summary>The trusted-list (qualified status) settings by name (the glue's sbx200qn).</summary>
	public static class TSLConfigUtils
	{
		/// <summary>True for a setting the qualified info answers ("Qualified..." and "TSL..." names).</summary>
		public static bool IsTSLConfig(string name)
		{
			return sbx200qn.a(name);
		}
	}
}
