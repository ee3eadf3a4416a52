namespace SBRTTI
{
	/// <summary>
	/// Public-key algorithm kinds the RSA-PSS and RSA-OAEP algorithm identifiers store (cast to int) as their algorithm,
	/// the same numbers as SBConstants' SB_ALGORITHM_PK_RSAPSS / SB_ALGORITHM_PK_RSAOAEP that TElAlgorithmIdentifier's other kinds use.
	/// </summary>
	public enum TSBPublicKeyAlgorithm
	{
		caaRsaOaep = SBConstants.__Global.SB_ALGORITHM_PK_RSAOAEP,
		caaRsaPss = SBConstants.__Global.SB_ALGORITHM_PK_RSAPSS
	}
}
