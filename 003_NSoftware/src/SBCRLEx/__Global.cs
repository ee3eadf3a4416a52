/*
 * Holds the message text SignCertList throws when engine or key is missing.
 */
using SBUtils;

namespace SBCRLEx
{
	public class __Global
	{
		internal const string SCryptoOrKeyMaterialEmpty =  "Cryptographic engine or Key Material are empty";

	}
}
