/*
 * Exposes the namespace's __Global members through Unit, an empty subclass.
 */
using SBUtils;
using System.Runtime.CompilerServices;

namespace SBCryptoProv
{
	using SBCryptoProvBuiltIn;
	using SBLDAPCommon;
	using SBMessageDigest;
	using SBPEMKeyPair;
	using SBPKCS10;
	using SBX509;
	
	
	public class Unit : __Global
	{
	}
}
