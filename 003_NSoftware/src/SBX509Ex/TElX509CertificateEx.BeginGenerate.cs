using System;

using SBAlgorithmIdentifier;

namespace SBX509Ex
{
	public partial class TElX509CertificateEx
	{
		/// <summary>
		/// Starts the key generation of Generate(Algorithm, DWordsInEncryptKey) on the global async
		/// calculator; EndGenerate takes the key and finishes the certificate. RSA and DSA keys only
		/// (the kinds EndGenerate reads back).
		/// </summary>
		public void BeginGenerate(int Algorithm, int DWordsInEncryptKey)
		{
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(1))
			{
				throw new SBBaseClasses.EElLicenseError("Your ZalreNo license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}
			if (FGenerationToken != null)
			{
				throw new SBX509.EElX509Error("Certificate is already being generated");
			}
			SetupAlgorithmIdentifiers(Algorithm);
			if (!AlgorithmsCorrespond(FGenSigningKeyAlgorithm, FGenSignatureAlgorithm))
			{
				throw new SBX509.EElX509Error("Signature algorithm mismatch");
			}
			FGenerate = true;
			if (FGenPublicKeyAlgorithm is TElRSAAlgorithmIdentifier || FGenPublicKeyAlgorithm is TElRSAOAEPAlgorithmIdentifier || FGenPublicKeyAlgorithm is TElRSAPSSAlgorithmIdentifier)
			{
				FGenerationToken = SBPKIAsync.__Global.GetGlobalAsyncCalculator().BeginRSAGeneration(DWordsInEncryptKey * 32);
			}
			else if (FGenPublicKeyAlgorithm is TElDSAAlgorithmIdentifier)
			{
				FGenerationToken = SBPKIAsync.__Global.GetGlobalAsyncCalculator().BeginDSAGeneration(DWordsInEncryptKey * 32);
			}
			else
			{
				FGenerate = false;
				throw new SBX509.EElX509Error("Invalid public key algorithm");
			}
		}
	}
}
