/*
 * Declares an empty Unit class in SBDSA that only inherits __Global's members.
 */
using System.Security.Cryptography;

namespace SBDSA {
	using SBCustomCertStorage;
	using SBSSHCommon;
	using SBUtils;
	using SBX509;

	public class Unit : __Global
	{}
}
