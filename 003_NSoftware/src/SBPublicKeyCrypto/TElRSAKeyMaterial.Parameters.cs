using SBAlgorithmIdentifier;

namespace SBPublicKeyCrypto
{
	public partial class TElRSAKeyMaterial
	{
		/// <summary>
		/// Takes the key's hash, MGF, salt, trailer and label settings from an RSA, RSA-OAEP or RSA-PSS identifier
		/// (as TElRSAPublicKeyCrypto does); any other identifier type throws.
		/// </summary>
		public override void LoadParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			if (AlgorithmIdentifier is TElRSAAlgorithmIdentifier)
			{
				HashAlgorithm = (AlgorithmIdentifier as TElRSAAlgorithmIdentifier).HashAlgorithm;
			}
			else if (AlgorithmIdentifier is TElRSAOAEPAlgorithmIdentifier)
			{
				HashAlgorithm = (AlgorithmIdentifier as TElRSAOAEPAlgorithmIdentifier).HashAlgorithm;
				StrLabel = (AlgorithmIdentifier as TElRSAOAEPAlgorithmIdentifier).StrLabel;
				MGFAlgorithm = (AlgorithmIdentifier as TElRSAOAEPAlgorithmIdentifier).MGF;
			}
			else if (AlgorithmIdentifier is TElRSAPSSAlgorithmIdentifier)
			{
				HashAlgorithm = (AlgorithmIdentifier as TElRSAPSSAlgorithmIdentifier).HashAlgorithm;
				SaltSize = (AlgorithmIdentifier as TElRSAPSSAlgorithmIdentifier).SaltSize;
				TrailerField = (AlgorithmIdentifier as TElRSAPSSAlgorithmIdentifier).TrailerField;
				MGFAlgorithm = (AlgorithmIdentifier as TElRSAPSSAlgorithmIdentifier).MGF;
			}
			else
			{
				throw new EElPublicKeyCryptoError("Invalid algorithm identifier");
			}
		}

		/// <summary>
		/// Writes the key's settings into an RSA, RSA-OAEP or RSA-PSS identifier; any other identifier type throws.
		/// </summary>
		public override void SaveParameters(TElAlgorithmIdentifier AlgorithmIdentifier)
		{
			if (AlgorithmIdentifier is TElRSAAlgorithmIdentifier)
			{
				(AlgorithmIdentifier as TElRSAAlgorithmIdentifier).HashAlgorithm = HashAlgorithm;
			}
			else if (AlgorithmIdentifier is TElRSAOAEPAlgorithmIdentifier)
			{
				(AlgorithmIdentifier as TElRSAOAEPAlgorithmIdentifier).HashAlgorithm = HashAlgorithm;
				(AlgorithmIdentifier as TElRSAOAEPAlgorithmIdentifier).StrLabel = StrLabel;
				(AlgorithmIdentifier as TElRSAOAEPAlgorithmIdentifier).MGF = MGFAlgorithm;
			}
			else if (AlgorithmIdentifier is TElRSAPSSAlgorithmIdentifier)
			{
				(AlgorithmIdentifier as TElRSAPSSAlgorithmIdentifier).HashAlgorithm = HashAlgorithm;
				(AlgorithmIdentifier as TElRSAPSSAlgorithmIdentifier).SaltSize = SaltSize;
				(AlgorithmIdentifier as TElRSAPSSAlgorithmIdentifier).TrailerField = TrailerField;
				(AlgorithmIdentifier as TElRSAPSSAlgorithmIdentifier).MGF = MGFAlgorithm;
			}
			else
			{
				throw new EElPublicKeyCryptoError("Invalid algorithm identifier");
			}
		}
	}
}
