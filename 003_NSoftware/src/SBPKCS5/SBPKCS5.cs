/*
 * Defines a family of error types plus a static holder of PKCS5 version aliases, error codes,
 * message strings and index-aligned algorithm tables, along with one routine that turns a Base64
 * token and a password into a Base64 one-time value. That routine decodes the token and splits it
 * into two 4-byte seeds and a ciphertext. It stretches each seed through 1000 password-salted hash
 * rounds, builds a 24-byte key and 8-byte IV from the results, and decrypts the ciphertext. It
 * then parses the plaintext as "count:secret" and hashes the secret repeatedly. Each
 * malformed-input case it checks throws EElGalneRioOTPError. The only shared state is the readonly
 * tables and one public static flag.
 */
using System;
using SBUtils;

namespace SBPKCS5
{
	/// <summary>
	/// Subclass of EElPKCS5Error for bad arguments; every constructor forwards its arguments
	/// unchanged to the same-shaped base constructor and adds no state, so the type exists only to
	/// be caught or told apart by type.
	/// </summary>
	public class EElPKCS5InvalidParameterError : EElPKCS5Error
	{
		public EElPKCS5InvalidParameterError(string AMessage) : base(AMessage)
		{
		}

		public EElPKCS5InvalidParameterError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElPKCS5InvalidParameterError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElPKCS5InvalidParameterError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElPKCS5InvalidParameterError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		/// <summary>
		/// Format-and-parameter overloads hand the format string and its arguments to the base
		/// untouched; any substitution into the format happens in the base type.
		/// </summary>
		public EElPKCS5InvalidParameterError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPKCS5InvalidParameterError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPKCS5InvalidParameterError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS5InvalidParameterError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS5InvalidParameterError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS5InvalidParameterError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS5InvalidParameterError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPKCS5InvalidParameterError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPKCS5InvalidParameterError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElPKCS5InvalidParameterError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPKCS5InvalidParameterError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPKCS5InvalidParameterError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS5InvalidParameterError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS5InvalidParameterError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

	}

	/// <summary>
	/// Root of the PKCS5 error types: it derives from the library's base error, and the four PKCS5
	/// subclasses in this file derive from it, so catching it covers all of them, but not
	/// EElGalneRioOTPError, which has a different parent.
	/// </summary>
	public class EElPKCS5Error : SBBaseClasses.ESecureBlackboxError
	{
		public EElPKCS5Error(string AMessage) : base(AMessage)
		{
		}

		public EElPKCS5Error(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElPKCS5Error(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		/// <summary>
		/// Overload that keeps a causing exception attached through the base constructor, so the
		/// original failure is not lost when rethrown as a PKCS5 error.
		/// </summary>
		public EElPKCS5Error(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElPKCS5Error(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElPKCS5Error(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPKCS5Error(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPKCS5Error(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS5Error(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS5Error(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS5Error(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS5Error(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPKCS5Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPKCS5Error(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElPKCS5Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPKCS5Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPKCS5Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS5Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS5Error(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

	}

	/// <summary>
	/// Subclass of EElPKCS5Error for unsupported choices; every constructor is a straight
	/// pass-through to the matching base constructor.
	/// </summary>
	public class EElPKCS5UnsupportedError : EElPKCS5Error
	{
		public EElPKCS5UnsupportedError(string AMessage) : base(AMessage)
		{
		}

		public EElPKCS5UnsupportedError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElPKCS5UnsupportedError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElPKCS5UnsupportedError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElPKCS5UnsupportedError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElPKCS5UnsupportedError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPKCS5UnsupportedError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPKCS5UnsupportedError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS5UnsupportedError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS5UnsupportedError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS5UnsupportedError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS5UnsupportedError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPKCS5UnsupportedError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPKCS5UnsupportedError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElPKCS5UnsupportedError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPKCS5UnsupportedError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPKCS5UnsupportedError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS5UnsupportedError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS5UnsupportedError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

	}

	/// <summary>
	/// Static holder for version aliases, error codes, message texts, the algorithm tables and the
	/// one-time value routine.
	/// </summary>
	public static class __Global
	{
		/// <summary>
		/// Aliases for the enum members so callers can write sbP5v1 or sbP5v2 without qualifying
		/// the enum type.
		/// </summary>
		public const TSBPKCS5Version sbP5v1 = TSBPKCS5Version.sbP5v1;

		public const TSBPKCS5Version sbP5v2 = TSBPKCS5Version.sbP5v2;

		/// <summary>
		/// Facility base for this area's error codes; the unsupported-algorithm code below is this
		/// base plus one (7168 + 1 = 7169).
		/// </summary>
		public const int ERROR_FACILITY_PKCS5 = 7168;

		public const int SB_PKCS5_ERROR_UNSUPPORTED_ALGORITHM = 7169;

		/// <summary>
		/// The algorithm messages use %s and %d placeholders while the PRF message uses {0}, so
		/// each must go to a formatter that understands its placeholder style.
		/// </summary>
		internal const string SUnsupportedAlgorithm = "Unsupported algorithm: %s";

		internal const string SUnsupportedAlgorithmInt = "Unsupported algorithm: %d";

		internal const string SWrongInput = "Wrong input";

		internal const string SUnsupportedPRF = "Unsupported pseudorandom function: {0}";

		internal const string SInvalidParameters = "Invalid parameters";

		internal const string SInternalError = "Internal error";

		internal const string SInvalidPassword = "Invalid password";

		internal const string SDigestTooShort = "Digest too short";

		internal const string SInvalidSaltOrIterationCount = "Invalid salt or iteration count";

		/// <summary>
		/// Equals the length of each of the seven-entry tables below; loops over them can use it as
		/// the bound.
		/// </summary>
		internal const int SB_PKCS5_SUPPORTED_COUNT = 7;

		/// <summary>
		/// Supported algorithm identifiers; entry i here lines up with entry i in the OID, hash,
		/// block and PBES tables, so reordering one table means reordering all of them.
		/// </summary>
		internal static readonly int[] SB_PKCS5_SUPPORTED_ALGs = new int[] { 29217, 29219, 29221, 29218, 29220, 29222, 29250 };

		internal static readonly SBConstants.TByteArrayConst[] SB_PKCS5_SUPPORTED_OIDs = new SBConstants.TByteArrayConst[] { "", "", "", "", "", "", "" };

		/// <summary>
		/// Hash value per supported algorithm: the first six entries repeat the same three values
		/// in the same order, and the seventh entry holds 32767.
		/// </summary>
		internal static readonly int[] SB_PKCS5_HASH_FUNCTIONS = new int[] { 28931, 28930, 28929, 28931, 28930, 28929, 32767 };

		/// <summary>
		/// Block value per supported algorithm: the first three entries share one value, the next
		/// three share another, and the seventh entry holds 32767, as in the hash table.
		/// </summary>
		internal static readonly int[] SB_PKCS5_BLOCK_FUNCTIONS = new int[] { 28674, 28674, 28674, 28676, 28676, 28676, 32767 };

		/// <summary>
		/// Scheme value per supported algorithm: the first six share 29249, and the seventh is
		/// 29250, the same number as its own algorithm identifier.
		/// </summary>
		internal static readonly int[] SB_PKCS5_PBES_FUNCTIONS = new int[] { 29249, 29249, 29249, 29249, 29249, 29249, 29250 };

		/// <summary>
		/// Seventeen pseudorandom-function identifiers; this table is not index-aligned with the
		/// seven-entry tables above.
		/// </summary>
		internal static readonly int[] SB_PKCS5_PR_FUNCTIONS = new int[] { 29441, 29442, 29443, 29444, 29445, 29463, 29464, 29465, 29466, 29467, 29468, 29469, 29470, 29471, 29472, 29473, 29474 };

		/// <summary>
		/// Turns a Base64 token and a password into a Base64 value: stretch seeds, decrypt, parse
		/// "count:secret", then hash the secret about count minus one times.
		/// </summary>
		public static string DeriveGalneRioOTP(string Input, string Password)
		{
			string R;
			byte[] T;
			byte[] IV;
			// Starts as null so SetLength can size it from nothing when the 32-byte key buffer is
			// built.
			byte[] Tmp = null;
			byte[] A;
			byte[] B;
			SBHashFunction.TElHashFunction md5;
			SBSymmetricCrypto.TEl3DESSymmetricCrypto tdes;
			SBSymmetricCrypto.TElSymmetricKeyMaterial tdesKM;
			string[] Parts;
			string Decrypted;
			int Count;
			int I;
			// Holds each loop's upper bound, which is fixed once before the loop starts.
			int I_ = 0;

			object tmpObject = null;
			A = SBEncoding.__Global.Base64DecodeArray(Input);
			// A null or short decode counts as length 0 or its real length; fewer than 8 bytes
			// cannot hold both 4-byte seeds, and exactly 8 bytes leaves an empty ciphertext.
			if ((A != null? A.Length :  (int) (0)) < 8)
				throw new EElGalneRioOTPError(SWrongInput);
			// Layout example: a 20-byte decode gives T = bytes 0-3, IV = bytes 4-7, and A = the
			// remaining 12 bytes, 8-19.
			T = SBStrUtils.__Global.SBCopy(A, 0, 4);
			IV = SBStrUtils.__Global.SBCopy(A, 4, 4);
			A = SBStrUtils.__Global.SBCopy(A, 8, (A != null? A.Length :  (int) (0)) - 8);
			// The password's bytes act as salt in every stretching round, so they must stay alive
			// until both chains finish.
			B = SBUtils.__Global.BytesOfString(Password);

			// Hash object for algorithm 28930 with no explicit crypto provider; it is reused for
			// both seed chains.
			md5 = new SBHashFunction.TElHashFunction(28930, (SBCryptoProv.TElCustomCryptoProvider) null);
			try
			{
				// 1000 rounds; changing this count changes every derived key, so existing tokens
				// would no longer decrypt.
				I_ = 1000;
				for (I = 1; I <= I_; I++)
				{
					// Reset before each digest keeps rounds from mixing; each round sets T to
					// H(previous T followed by password), and the old T can be released once
					// Update has consumed it.
					md5.Reset();
					md5.Update(T);
					SBUtils.__Global.ReleaseArray(ref T);
					md5.Update(B);
					T = md5.Finish();

					// The IV chain runs independently of the T chain, using the same password and
					// the same round count.
					md5.Reset();
					md5.Update(IV);
					SBUtils.__Global.ReleaseArray(ref IV);
					md5.Update(B);
					IV = md5.Finish();
				}
			}
			finally
			{
				// FreeAndNil takes a ref object, so the hash object goes through an object-typed
				// temporary and is cast back, leaving md5 null afterwards.
				tmpObject = md5;
				SBUtils.__Global.FreeAndNil(ref tmpObject);
				md5 = (SBHashFunction.TElHashFunction) tmpObject;
			}

			// The 32-byte buffer is the first 16 bytes of the final T digest followed by the first
			// 16 bytes of the final IV digest, so it relies on each digest being at least 16 bytes
			// long.
			SBUtils.__Global.SetLength(ref Tmp, 32);
			SBUtils.__Global.SBMove(T, 0, Tmp, 0, 16);
			SBUtils.__Global.SBMove(IV, 0, Tmp, 16, 16);
			// Password and both digests are no longer needed once their bytes sit in the buffer.
			SBUtils.__Global.ReleaseArrays(ref B, ref T, ref IV);

			tdesKM = new SBSymmetricCrypto.TElSymmetricKeyMaterial((SBCryptoProv.TElCustomCryptoProvider) null);

			try
			{
				// Key = buffer bytes 0-23, which is all 16 T bytes plus IV-digest bytes 0-7; the
				// IV is buffer bytes 24-31, which is IV-digest bytes 8-15.
				tdesKM.Key = SBStrUtils.__Global.SBCopy(Tmp, 0, 24);
				tdesKM.IV = SBStrUtils.__Global.SBCopy(Tmp, 24, 8);
				SBUtils.__Global.ReleaseArray(ref Tmp);

				// Decryptor built with algorithm constant 28675, default mode and no explicit
				// provider; the key material must be assigned before Decrypt is called.
				tdes = new SBSymmetricCrypto.TEl3DESSymmetricCrypto(28675, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault, (SBCryptoProv.TElCustomCryptoProvider) null);
				try
				{
					tdes.KeyMaterial = tdesKM;
					// Two-call pattern: the first Decrypt, given an empty buffer and Count 0,
					// reports the needed size in Count; the buffer is then sized, the second call
					// writes into it, and the buffer is trimmed to the Count it reports.
					Count = 0;
					SBUtils.__Global.SetLength(ref Tmp, 0);
					tdes.Decrypt(A, 0, (A != null? A.Length :  (int) (0)), ref Tmp, 0, ref Count);
					SBUtils.__Global.SetLength(ref Tmp, Count);
					tdes.Decrypt(A, 0, (A != null? A.Length :  (int) (0)), ref Tmp, 0, ref Count);
					SBUtils.__Global.SetLength(ref Tmp, Count);
					// A now holds the plaintext, which replaces the ciphertext.
					A = Tmp;
				}
				finally
				{
					tmpObject = tdes;
					SBUtils.__Global.FreeAndNil(ref tmpObject);
					tdes = (SBSymmetricCrypto.TEl3DESSymmetricCrypto) tmpObject;
				}
			}
			finally
			{
				tmpObject = tdesKM;
				SBUtils.__Global.FreeAndNil(ref tmpObject);
				tdesKM = (SBSymmetricCrypto.TElSymmetricKeyMaterial) tmpObject;
			}

			// The plaintext must read as "count:secret"; it is converted to a string so it can be
			// split on the colon.
			Decrypted = SBUtils.__Global.StringOfBytes(A);
			SBUtils.__Global.ReleaseArray(ref A);
			Parts = SBStrUtils.__Global.StringSplit(Decrypted, ':');
			// Anything that does not split into exactly two parts is rejected, so an input such as
			// "5:abc" passes.
			if ((Parts != null? Parts.Length :  (int) (0)) != 2)
				throw new EElGalneRioOTPError(SWrongInput);
			SBUtils.__Global.ReleaseString(ref Decrypted);

			// Count is reused to hold the parsed first part; a non-integer throws the same error
			// as a bad shape.
			if (!SBStrUtils.__Global.TryStrToInt(Parts[0], out Count))
				throw new EElGalneRioOTPError(SWrongInput);
			// The second stage uses a different hash, algorithm 28929, and a fresh object, because
			// the first one was freed.
			md5 = new SBHashFunction.TElHashFunction(28929, (SBCryptoProv.TElCustomCryptoProvider) null);
			try
			{
				// The secret is hashed once before the loop, so the result is always at least one
				// digest deep.
				A = SBUtils.__Global.BytesOfString(Parts[1]);
				md5.Update(A, 0, (A != null? A.Length :  (int) (0)));
				SBUtils.__Global.ReleaseArray(ref A);
				A = md5.Finish();
				// The loop adds Count - 2 more hashes: with Count = 5, that is 1 + 3 = 4 digests
				// in total; with Count of 2 or less, including zero or negative values, the loop
				// body never runs and one digest is returned.
				I_ = Count - 2;
				for (I = 1; I <= I_; I++)
				{
					md5.Reset();
					md5.Update(A, 0, (A != null? A.Length :  (int) (0)));
					SBUtils.__Global.ReleaseArray(ref A);
					A = md5.Finish();
				}
				// The final digest is returned as Base64, and its working copy is released before
				// the hash object is freed.
				R = SBEncoding.__Global.Base64EncodeArray(A, false);
				SBUtils.__Global.ReleaseArray(ref A);
			}
			finally
			{
				tmpObject = md5;
				SBUtils.__Global.FreeAndNil(ref tmpObject);
				md5 = (SBHashFunction.TElHashFunction) tmpObject;
			}

			return R;
		}
		/// <summary>
		/// Public mutable static flag, false by default; any change to it affects every caller in
		/// the process.
		/// </summary>
		public static bool G_UseUTF8AwarePRF = false;
	}

	/// <summary>
	/// Error thrown by DeriveGalneRioOTP for a short token, a plaintext that does not split into
	/// two parts, or a non-integer count; it derives from the library base directly, not from
	/// EElPKCS5Error.
	/// </summary>
	public class EElGalneRioOTPError : SBBaseClasses.ESecureBlackboxError
	{
		public EElGalneRioOTPError(string AMessage) : base(AMessage)
		{
		}

		public EElGalneRioOTPError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElGalneRioOTPError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElGalneRioOTPError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElGalneRioOTPError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElGalneRioOTPError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElGalneRioOTPError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElGalneRioOTPError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElGalneRioOTPError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElGalneRioOTPError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElGalneRioOTPError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElGalneRioOTPError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElGalneRioOTPError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElGalneRioOTPError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElGalneRioOTPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElGalneRioOTPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElGalneRioOTPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElGalneRioOTPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElGalneRioOTPError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

	}

	/// <summary>
	/// Subclass of EElPKCS5Error for internal failures; every constructor passes its arguments
	/// straight to the matching base constructor.
	/// </summary>
	public class EElPKCS5InternalError : EElPKCS5Error
	{
		public EElPKCS5InternalError(string AMessage) : base(AMessage)
		{
		}

		public EElPKCS5InternalError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElPKCS5InternalError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElPKCS5InternalError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElPKCS5InternalError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElPKCS5InternalError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPKCS5InternalError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPKCS5InternalError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS5InternalError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS5InternalError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS5InternalError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS5InternalError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPKCS5InternalError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPKCS5InternalError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElPKCS5InternalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPKCS5InternalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPKCS5InternalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS5InternalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS5InternalError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

	}

	/// <summary>
	/// Subclass of EElPKCS5Error for password rejection, so callers can catch it apart from the
	/// other PKCS5 errors; every constructor is a pass-through.
	/// </summary>
	public class EElPKCS5InvalidPasswordError : EElPKCS5Error
	{
		public EElPKCS5InvalidPasswordError(string AMessage) : base(AMessage)
		{
		}

		public EElPKCS5InvalidPasswordError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}

		public EElPKCS5InvalidPasswordError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}

		public EElPKCS5InvalidPasswordError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}

		public EElPKCS5InvalidPasswordError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}

		public EElPKCS5InvalidPasswordError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPKCS5InvalidPasswordError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPKCS5InvalidPasswordError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS5InvalidPasswordError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS5InvalidPasswordError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS5InvalidPasswordError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS5InvalidPasswordError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPKCS5InvalidPasswordError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}

		public EElPKCS5InvalidPasswordError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}

		public EElPKCS5InvalidPasswordError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPKCS5InvalidPasswordError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}

		public EElPKCS5InvalidPasswordError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS5InvalidPasswordError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

		public EElPKCS5InvalidPasswordError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}

	}
}
