/*
 * Translates PGP settings between library enum values, integer codes and display names: curves,
 * public-key, hash, symmetric and compression algorithms, protection levels, sign buffering,
 * signature types, signature classes and validity. Methods come in pairs, one per direction, and
 * the class keeps no state. Name lookups use SBStrUtils.__Global.StringEquals against fixed names
 * and return a sentinel, 0 or -1 depending on the method, when nothing matches, while code lookups
 * return Unknown or a default for unlisted codes. Apart from the hash pair, which defers to
 * library routines, each pair is inverse over the codes it lists.
 */
#pragma warning disable 0162, 0219, 0414, 0285, 219, 168
namespace nsoftware.SecureBlackbox {
	using System;
	
	public class PGPValueConverter {
		/// <summary>
		/// Codes 1 to 7 each map to one name; any other code, 0 included, yields Unknown, and
		/// NameToCurve maps Unknown back to 0.
		/// </summary>
		public static string CurveToName(int curve)
		{
			string result;
			switch (curve)
			{
				case 1:
					result = "P256";
					break;
				case 2:
					result = "P384";
					break;
				case 3:
					result = "P521";
					break;
				case 4:
					result = "ED25519";
					break;
				case 5:
					result = "CURVE25519";
					break;
				case 6:
					result = "BRAINPOOLP256";
					break;
				case 7:
					result = "BRAINPOOLP512";
					break;
				default:
					result = "Unknown";
					break;
			}
			return result;
		}
		
		public static int NameToCurve(string name)
		{
			int result;
			if (SBStrUtils.__Global.StringEquals(name, "P256", true))
			{
				result = 1;
			}
			else if (SBStrUtils.__Global.StringEquals(name, "P384", true))
			{
				result = 2;
			}
			else if (SBStrUtils.__Global.StringEquals(name, "P521", true))
			{
				result = 3;
			}
			else if (SBStrUtils.__Global.StringEquals(name, "ED25519", true))
			{
				result = 4;
			}
			else if (SBStrUtils.__Global.StringEquals(name, "CURVE25519", true))
			{
				result = 5;
			}
			else if (SBStrUtils.__Global.StringEquals(name, "BRAINPOOLP256", true) || SBStrUtils.__Global.StringEquals(name, "BRAINPOOL256", true))
			{
				result = 6;
			}
			else if (SBStrUtils.__Global.StringEquals(name, "BRAINPOOLP512", true) || SBStrUtils.__Global.StringEquals(name, "BRAINPOOL512", true))
			{
				result = 7;
			}
			else
			{
				// 0 doubles as the not-found result, which is the code CurveToName has no name
				// for.
				result = 0;
			}
			return result;
		}
		
		/// <summary>
		/// Codes are not contiguous: 4 to 15 and 21 are unlisted and, like any other unlisted code,
		/// give Unknown.
		/// </summary>
		public static string PublicKeyAlgorithmToName(int algorithm)
		{
			string result;
			switch (algorithm)
			{
				case 1:
					result = "RSA";
					break;
				case 2:
					result = "RSA-encrypt";
					break;
				case 3:
					result = "RSA-sign";
					break;
				case 16:
					result = "Elgamal-encrypt";
					break;
				case 17:
					result = "DSA";
					break;
				case 18:
					result = "ECDH";
					break;
				case 19:
					result = "ECDSA";
					break;
				case 20:
					result = "Elgamal";
					break;
				case 22:
					result = "EDDSA";
					break;
				default:
					result = "Unknown";
					break;
			}
			return result;
		}
		
		/// <summary>
		/// A miss returns -1 here, not 0; Elgamal and Elgamal-encrypt are separate names mapping to
		/// 20 and 16.
		/// </summary>
		public static int NameToPublicKeyAlgorithm(string name)
		{
			int result;
			if (SBStrUtils.__Global.StringEquals(name, "RSA", true))
			{
				result = 1;
			}
			else if (SBStrUtils.__Global.StringEquals(name, "RSA-encrypt", true))
			{
				result = 2;
			}
			else if (SBStrUtils.__Global.StringEquals(name, "RSA-sign", true))
			{
				result = 3;
			}
			else if (SBStrUtils.__Global.StringEquals(name, "DSA", true))
			{
				result = 17;
			}
			else if (SBStrUtils.__Global.StringEquals(name, "Elgamal", true))
			{
				result = 20;
			}
			else if (SBStrUtils.__Global.StringEquals(name, "Elgamal-encrypt", true))
			{
				result = 16;
			}
			else if (SBStrUtils.__Global.StringEquals(name, "ECDH", true))
			{
				result = 18;
			}
			else if (SBStrUtils.__Global.StringEquals(name, "ECDSA", true))
			{
				result = 19;
			}
			else if (SBStrUtils.__Global.StringEquals(name, "EDDSA", true))
			{
				result = 22;
			}
			else
			{
				result = -1;
			}
			return result;
		}
		
		/// <summary>
		/// 0 means Auto and never reaches the translation; other codes go through
		/// TranslateMDAlgorithmFromPGP and sbx200kj.d, and an exception from either yields Unknown
		/// instead of propagating.
		/// </summary>
		public static string HashAlgorithmToName(int algorithm)
		{
			string result;
			if (algorithm == 0)
			{
				result = "Auto";
			}
			else
			{
				try
				{
					result = sbx200kj.d(SBPGPUtils.__Global.TranslateMDAlgorithmFromPGP(algorithm));
				}
				catch (System.Exception)
				{
					result = "Unknown";
				}
			}
			return result;
		}
		
		public static int NameToHashAlgorithm(string name)
		{
			int result;
			// Auto gives 0 without translation, mirroring HashAlgorithmToName's 0 case; other
			// names go through sbx200kj.e and TranslateMDAlgorithmToPGP, and any exception there
			// gives -1.
			if (SBStrUtils.__Global.StringEquals(name, "Auto", true) || name == "")
			{
				result = 0;
			}
			else
			{
				try
				{
					result = SBPGPUtils.__Global.TranslateMDAlgorithmToPGP(sbx200kj.e(name));
				}
				catch (System.Exception)
				{
					result = -1;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Codes 5 and 6 are unlisted and give Unknown, as does anything below 0 or above 10; 0 is
		/// a real entry, Plaintext.
		/// </summary>
		public static string SymmetricAlgorithmToName(int algorithm)
		{
			string result;
			switch (algorithm)
			{
				case 0:
					result = "Plaintext";
					break;
				case 1:
					result = "Idea";
					break;
				case 2:
					result = "3DES";
					break;
				case 3:
					result = "CAST5";
					break;
				case 4:
					result = "Blowfish";
					break;
				case 7:
					result = "AES128";
					break;
				case 8:
					result = "AES192";
					break;
				case 9:
					result = "AES256";
					break;
				case 10:
					result = "Twofish256";
					break;
				default:
					result = "Unknown";
					break;
			}
			return result;
		}
		
		/// <summary>
		/// Misses return -1, which keeps them apart from Plaintext's 0.
		/// </summary>
		public static int NameToSymmetricAlgorithm(string name)
		{
			int result;
			if (SBStrUtils.__Global.StringEquals(name, "Plaintext", true))
			{
				result = 0;
			}
			else if (SBStrUtils.__Global.StringEquals(name, "Idea", true))
			{
				result = 1;
			}
			else if (SBStrUtils.__Global.StringEquals(name, "3DES", true))
			{
				result = 2;
			}
			else if (SBStrUtils.__Global.StringEquals(name, "CAST5", true))
			{
				result = 3;
			}
			else if (SBStrUtils.__Global.StringEquals(name, "Blowfish", true))
			{
				result = 4;
			}
			else if (SBStrUtils.__Global.StringEquals(name, "AES128", true))
			{
				result = 7;
			}
			else if (SBStrUtils.__Global.StringEquals(name, "AES192", true))
			{
				result = 8;
			}
			else if (SBStrUtils.__Global.StringEquals(name, "AES256", true))
			{
				result = 9;
			}
			else if (SBStrUtils.__Global.StringEquals(name, "Twofish256", true))
			{
				result = 10;
			}
			else
			{
				result = -1;
			}
			return result;
		}
		
		/// <summary>
		/// Maps the three named protection levels to 1, 2 and 3; every other enum value, ptNone
		/// included, becomes 0.
		/// </summary>
		public static int ProtectionTypeToValue(SBPGPConstants.TSBPGPProtectionType protection)
		{
			int result;
			switch (protection)
			{
				case SBPGPConstants.TSBPGPProtectionType.ptLow:
					result = 1;
					break;
				case SBPGPConstants.TSBPGPProtectionType.ptNormal:
					result = 2;
					break;
				case SBPGPConstants.TSBPGPProtectionType.ptHigh:
					result = 3;
					break;
				default:
					result = 0;
					break;
			}
			return result;
		}
		
		/// <summary>
		/// The reverse of ProtectionTypeToValue; ints outside 1 to 3, such as 4 or -1, become
		/// ptNone rather than failing.
		/// </summary>
		public static SBPGPConstants.TSBPGPProtectionType ValueToProtectionType(int value)
		{
			SBPGPConstants.TSBPGPProtectionType result;
			switch (value)
			{
				case 1:
					result = SBPGPConstants.TSBPGPProtectionType.ptLow;
					break;
				case 2:
					result = SBPGPConstants.TSBPGPProtectionType.ptNormal;
					break;
				case 3:
					result = SBPGPConstants.TSBPGPProtectionType.ptHigh;
					break;
				default:
					result = SBPGPConstants.TSBPGPProtectionType.ptNone;
					break;
			}
			return result;
		}
		
		/// <summary>
		/// Only sbmTemporaryStream gives 0; every other enum value gives 1.
		/// </summary>
		public static int SignBufferingMethodToValue(SBPGP.TSBPGPSignBufferingMethod method)
		{
			int result;
			if (method == SBPGP.TSBPGPSignBufferingMethod.sbmTemporaryStream)
			{
				result = 0;
			}
			else
			{
				result = 1;
			}
			return result;
		}
		
		/// <summary>
		/// Any nonzero int, negatives included, selects sbmRewind; for example, 5 gives sbmRewind,
		/// which SignBufferingMethodToValue turns into 1, not 5.
		/// </summary>
		public static SBPGP.TSBPGPSignBufferingMethod ValueToSignBufferingMethod(int value)
		{
			SBPGP.TSBPGPSignBufferingMethod result;
			if (value == 0)
			{
				result = SBPGP.TSBPGPSignBufferingMethod.sbmTemporaryStream;
			}
			else
			{
				result = SBPGP.TSBPGPSignBufferingMethod.sbmRewind;
			}
			return result;
		}
		
		/// <summary>
		/// 0 and every unlisted code read as Uncompressed, and NameToCompressionAlgorithm maps
		/// Uncompressed, like any unknown name, back to 0.
		/// </summary>
		public static string CompressionAlgorithmToName(int algorithm)
		{
			string result;
			switch (algorithm)
			{
				case 1:
					result = "ZIP";
					break;
				case 2:
					result = "Zlib";
					break;
				case 3:
					result = "Bzip2";
					break;
				default:
					result = "Uncompressed";
					break;
			}
			return result;
		}
		
		public static int NameToCompressionAlgorithm(string name)
		{
			int result;
			if (SBStrUtils.__Global.StringEquals(name, "ZIP", true))
			{
				result = 1;
			}
			else if (SBStrUtils.__Global.StringEquals(name, "Zlib", true))
			{
				result = 2;
			}
			else if (SBStrUtils.__Global.StringEquals(name, "Bzip2", true))
			{
				result = 3;
			}
			else
			{
				result = 0;
			}
			return result;
		}
		
		/// <summary>
		/// stNormal and any other unlisted type give 0, which ValueToSignatureType turns back into
		/// stNormal.
		/// </summary>
		public static int SignatureTypeToValue(SBPGPUtils.TSBPGPSignatureType signatureType)
		{
			int result;
			switch (signatureType)
			{
				case SBPGPUtils.TSBPGPSignatureType.stOnePass:
					result = 1;
					break;
				case SBPGPUtils.TSBPGPSignatureType.stDetached:
					result = 2;
					break;
				case SBPGPUtils.TSBPGPSignatureType.stCleartext:
					result = 3;
					break;
				default:
					result = 0;
					break;
			}
			return result;
		}
		
		public static SBPGPUtils.TSBPGPSignatureType ValueToSignatureType(int value)
		{
			SBPGPUtils.TSBPGPSignatureType result;
			switch (value)
			{
				case 1:
					result = SBPGPUtils.TSBPGPSignatureType.stOnePass;
					break;
				case 2:
					result = SBPGPUtils.TSBPGPSignatureType.stDetached;
					break;
				case 3:
					result = SBPGPUtils.TSBPGPSignatureType.stCleartext;
					break;
				default:
					result = SBPGPUtils.TSBPGPSignatureType.stNormal;
					break;
			}
			return result;
		}
		
		/// <summary>
		/// Packs the sparse class codes 0, 1, 2, 16 to 19, 24, 25, 31, 32, 40, 48, 64 and 80 into
		/// dense indexes 0 to 14, and every other class shares index 15. For example, class 24
		/// gives index 7, and IndexToSignatureClass(7) gives 24 again.
		/// </summary>
		public static int SignatureClassToIndex(int signatureClass)
		{
			int result;
			switch (signatureClass)
			{
				case 0:
					result = 0;
					break;
				case 1:
					result = 1;
					break;
				case 2:
					result = 2;
					break;
				case 16:
					result = 3;
					break;
				case 17:
					result = 4;
					break;
				case 18:
					result = 5;
					break;
				case 19:
					result = 6;
					break;
				case 24:
					result = 7;
					break;
				case 25:
					result = 8;
					break;
				case 31:
					result = 9;
					break;
				case 32:
					result = 10;
					break;
				case 40:
					result = 11;
					break;
				case 48:
					result = 12;
					break;
				case 64:
					result = 13;
					break;
				case 80:
					result = 14;
					break;
				default:
					result = 15;
					break;
			}
			return result;
		}
		
		/// <summary>
		/// Inverse of SignatureClassToIndex for indexes 0 to 14; 15 and any other index give 255,
		/// which maps back to 15, so class 99 comes back from the round trip as 255.
		/// </summary>
		public static int IndexToSignatureClass(int index)
		{
			int result;
			switch (index)
			{
				case 0:
					result = 0;
					break;
				case 1:
					result = 1;
					break;
				case 2:
					result = 2;
					break;
				case 3:
					result = 16;
					break;
				case 4:
					result = 17;
					break;
				case 5:
					result = 18;
					break;
				case 6:
					result = 19;
					break;
				case 7:
					result = 24;
					break;
				case 8:
					result = 25;
					break;
				case 9:
					result = 31;
					break;
				case 10:
					result = 32;
					break;
				case 11:
					result = 40;
					break;
				case 12:
					result = 48;
					break;
				case 13:
					result = 64;
					break;
				case 14:
					result = 80;
					break;
				default:
					result = 255;
					break;
			}
			return result;
		}
		
		/// <summary>
		/// svValid is 0 here, while 0 is the fallback in most other mappings; unlisted validities,
		/// svUnknown among them, give 4.
		/// </summary>
		public static int SignatureValidityToValue(SBPGPStreams.TSBPGPSignatureValidity validity)
		{
			int result;
			switch (validity)
			{
				case SBPGPStreams.TSBPGPSignatureValidity.svValid:
					result = 0;
					break;
				case SBPGPStreams.TSBPGPSignatureValidity.svCorrupted:
					result = 1;
					break;
				case SBPGPStreams.TSBPGPSignatureValidity.svUnknownAlgorithm:
					result = 2;
					break;
				case SBPGPStreams.TSBPGPSignatureValidity.svNoKey:
					result = 3;
					break;
				default:
					result = 4;
					break;
			}
			return result;
		}
		
		/// <summary>
		/// Ints outside 0 to 3 give svUnknown, which SignatureValidityToValue turns into 4.
		/// </summary>
		public static SBPGPStreams.TSBPGPSignatureValidity ValueToSignatureValidity(int value)
		{
			SBPGPStreams.TSBPGPSignatureValidity result;
			switch (value)
			{
				case 0:
					result = SBPGPStreams.TSBPGPSignatureValidity.svValid;
					break;
				case 1:
					result = SBPGPStreams.TSBPGPSignatureValidity.svCorrupted;
					break;
				case 2:
					result = SBPGPStreams.TSBPGPSignatureValidity.svUnknownAlgorithm;
					break;
				case 3:
					result = SBPGPStreams.TSBPGPSignatureValidity.svNoKey;
					break;
				default:
					result = SBPGPStreams.TSBPGPSignatureValidity.svUnknown;
					break;
			}
			return result;
		}
		
		/// <summary>
		/// Passes 1, 2 and 3 through unchanged and turns every other value into 0; for example, 7
		/// gives 0 and 2 gives 2.
		/// </summary>
		public static int NormalizeOutgoingValue(int value)
		{
			int result;
			switch (value)
			{
				case 1:
					result = 1;
					break;
				case 2:
					result = 2;
					break;
				case 3:
					result = 3;
					break;
				default:
					result = 0;
					break;
			}
			return result;
		}
		
		/// <summary>
		/// Same mapping as NormalizeOutgoingValue: only 1 to 3 are kept, and everything else,
		/// negative values included, becomes 0.
		/// </summary>
		public static int NormalizeIncomingValue(int value)
		{
			int result;
			switch (value)
			{
				case 1:
					result = 1;
					break;
				case 2:
					result = 2;
					break;
				case 3:
					result = 3;
					break;
				default:
					result = 0;
					break;
			}
			return result;
		}
		
		public PGPValueConverter()
		{
		}
	}
}
