/*
 * Holds a single static array of TSBJWKeyAlgorithm entries shared within the assembly.
 */
using SBConstants;

using SBUtils;
using SBX509;

namespace SBJWCrypto
{
	internal static class TSBJWKeyAlgorithms
	{
		public static TSBJWKeyAlgorithm[] KnownAlgorithms;
	}
}
