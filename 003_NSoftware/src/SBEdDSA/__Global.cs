/*
 * Implements EdDSA signing, verification and key generation as static methods on byte arrays, for
 * Ed25519 (plain, context and prehash forms), Ed448 (plain and prehash forms) and a Goldilocks
 * scheme over the 448-bit curve. Each routine checks buffer lengths first and throws
 * EElBasicCryptoError on a mismatch. Verifiers return false when a signature fails to decode or to
 * match. Ed25519 and Goldilocks code hashes through one TElHashFunction instance, which is Reset
 * between passes and freed in a finally block. Ed448 code instead re-initialises a SHA3 context
 * before each pass. Curve and scalar arithmetic goes to SBEdMath, and the variants differ mainly
 * in which domain prefix, context length byte and message or message hash feed each hash.
 */
using SBEdMath;
using SBConstants;
using SBEdCommon;

using SBHashFunction;
using SBSHA3;
using SBCryptoProv;

namespace SBEdDSA
{
	/// <summary>
	/// Holds only static members. Callers supply every key and signature buffer at the exact or
	/// minimum size each method checks, and results are written into those caller-supplied arrays.
	/// </summary>
	public class __Global
	{
		#region Constants

		/// <summary>
		/// Ed25519 keys are 32 bytes. The constant is also reused as the length and offset of
		/// 32-byte halves of hashes and signatures, as the Goldilocks proto seed length, and as the
		/// init argument of the SHA3 context in the Ed448 routines.
		/// </summary>
		public const int SB_ED25519_RAW_KEY_LENGTH = 32;
		/// <summary>
		/// A 64-byte signature is R in bytes 0–31 followed by S in bytes 32–63. The same constant
		/// serves as the required prehash length, and its value 64 is ORed into byte 31 during
		/// Ed25519 scalar clamping.
		/// </summary>
		public const int SB_ED25519_SIGNATURE_LENGTH = 64;

		/// <summary>
		/// Ed448 keys are 57 bytes. A 114-byte signature is R in bytes 0–56 and S in bytes 57–113;
		/// the signers zero byte 113 and the verifiers require it to be zero.
		/// </summary>
		public const int SB_ED448_RAW_KEY_LENGTH = 57;
		public const int SB_ED448_SIGNATURE_LENGTH = 114;

		public const int SB_GOLDILOCKS_RAW_KEY_LENGTH = 56;
		public const int SB_GOLDILOCKS_PUBLIC_KEY_LENGTH = 56;
		/// <summary>
		/// The 144-byte private key holds the scalar in bytes 0–55, the public key in 56–111 and
		/// the 32-byte proto seed in 112–143, as Goldilocks_DerivePrivateKey lays it out. The 112
		/// offset is written in code through SB_GOLDILOCKS_SIGNATURE_LENGTH.
		/// </summary>
		public const int SB_GOLDILOCKS_PRIVATE_KEY_LENGTH = 144;
		/// <summary>
		/// A Goldilocks signature is the 56-byte encoded nonce point followed by the 56-byte
		/// response scalar.
		/// </summary>
		public const int SB_GOLDILOCKS_SIGNATURE_LENGTH = 112;
		#endregion

		#region Variables

		/// <summary>
		/// Domain prefixes hashed ahead of the context length byte and the context. The last byte
		/// is 0 for the plain or context form and 1 for the prehash form, so a signature made under
		/// one form hashes differently under another.
		/// </summary>
		internal static readonly SBConstants.TByteArrayConst SB_ED25519_CTX_SEED =
		(SBConstants.TByteArrayConst)"SigEd25519 no Ed25519 collisions\0";
		internal static readonly SBConstants.TByteArrayConst SB_ED25519_PH_SEED =
		(SBConstants.TByteArrayConst)"SigEd25519 no Ed25519 collisions\u0001";
		internal static readonly SBConstants.TByteArrayConst SB_ED448_SEED =
		(SBConstants.TByteArrayConst)"SigEd448\0";
		internal static readonly SBConstants.TByteArrayConst SB_ED448_PH_SEED =
		(SBConstants.TByteArrayConst)"SigEd448\u0001";
		/// <summary>
		/// Goldilocks labels: derivepk prefixes the key derivation hash and signonce prefixes the
		/// nonce hash. The challenge hash uses no label.
		/// </summary>
		internal static readonly SBConstants.TByteArrayConst SB_GOLDILOCKS_DERIVEPK_SEED =
		(SBConstants.TByteArrayConst)"derivepk";
		internal static readonly SBConstants.TByteArrayConst SB_GOLDILOCKS_SIGNONCE_SEED =
		(SBConstants.TByteArrayConst)"signonce";
		#endregion
		#region Error Strings
		/// <summary>
		/// Messages for EElBasicCryptoError, thrown for wrongly sized buffers, a prehash of the
		/// wrong length, an out-of-range context or a Goldilocks scalar that fails to deserialize.
		/// </summary>
		internal const string SEDDSABadKeyParamLength = "Bad key parameter length";
		internal const string SEDDSABadPublicKeyParamLength = "Bad public key parameter length";
		internal const string SEDDSABadSecretKeyParamLength = "Bad secret key parameter length";
		internal const string SEDDSABadSignatureParamLength = "Bad signature parameter length";
		internal const string SEDDSABadMessageHashLength = "Bad message hash length";
		internal const string SEDDSABadContextParamLength = "Bad context parameter length";
		internal const string SEDDSAInvalidSecretKey = "Invalid secret key";
		#endregion




		/// <summary>
		/// Signs Msg[StartIndex..StartIndex+Count) deterministically: the nonce is hashed from the
		/// upper half of the expanded private key plus the message, so the same key and message
		/// give the same signature. Only the first 64 bytes of Signature are written, and a larger
		/// buffer is accepted.
		/// </summary>
		public static void Ed25519_Sign(byte[] Msg, int StartIndex, int Count, byte[] PublicKey, 
	byte[] PrivateKey, byte[] Signature
)
		{
			SBHashFunction.TElHashFunction HFunc;
			byte[] Hash, r, h;
			SBEdMath.TSBGroupElement25519_P3 R = default(SBEdMath.TSBGroupElement25519_P3);

			// Both keys must be exactly 32 bytes; a null array counts as length 0 and fails the
			// check.
			if ((PrivateKey == null ? 0 : PrivateKey.Length) != SB_ED25519_RAW_KEY_LENGTH || (PublicKey == null ? 0 : PublicKey.Length) != SB_ED25519_RAW_KEY_LENGTH)
			{
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadKeyParamLength);
			}

			if ((Signature == null ? 0 : Signature.Length) < SB_ED25519_SIGNATURE_LENGTH)
			{
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadSignatureParamLength);
			}

			// One hash object serves three passes: key expansion, nonce and challenge. Each pass
			// after the first starts with Reset so no earlier input carries into it.
			HFunc = new SBHashFunction.TElHashFunction(28934, (SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				HFunc.Update(PrivateKey);
				Hash = HFunc.Finish();

				// Clamping clears the low three bits of byte 0 (0xFF becomes 0xF8). Byte 31 keeps
				// bits 0–5 and gains bit 6 (0xFF becomes 0x3F|0x40 = 0x7F). The first 32 bytes
				// then form the secret scalar used by SC25519_MulAdd.
				Hash[0] = (byte)(Hash[0] & (byte)248);
				Hash[31] = (byte)(Hash[31] & (byte)63 | (byte)SB_ED25519_SIGNATURE_LENGTH);

				HFunc.Reset();

				// The nonce hash covers the upper 32 bytes of the expanded key, not the clamped
				// scalar, followed by the message.
				HFunc.Update(Hash, SB_ED25519_RAW_KEY_LENGTH, SB_ED25519_RAW_KEY_LENGTH);
				HFunc.Update(Msg, StartIndex, Count);
				r = HFunc.Finish();

				// The nonce is reduced in place before it is used as a scalar. R = r·B is written
				// to Signature bytes 0–31, and the challenge hash below reads those bytes back, so
				// this step must come first.
				SBEdMath.__Global.SC25519_Reduce(r);
				SBEdMath.__Global.GE25519_ScalarMultFixedBase(ref R, r);
				SBEdMath.__Global.GE25519_P3_ToBytes(Signature, R);

				HFunc.Reset();

				// Challenge h over the just-written R, the 32-byte public key and the same message
				// range.
				HFunc.Update(Signature, 0, SB_ED25519_RAW_KEY_LENGTH);
				HFunc.Update(PublicKey, 0, SB_ED25519_RAW_KEY_LENGTH);
				HFunc.Update(Msg, StartIndex, Count);
				h = HFunc.Finish();

				SBEdMath.__Global.SC25519_Reduce(h);

				// Writes the S half into Signature at offset 32 from h, the clamped scalar in the
				// first half of Hash, and the nonce r.
				SBEdMath.__Global.SC25519_MulAdd(Signature, SB_ED25519_RAW_KEY_LENGTH, h, Hash, r);
			}
			finally
			{
				// FreeAndNil takes an object by ref, hence the round trip through a temporary. It
				// runs even when hashing throws.
				object __temp10 = (object)HFunc;
				SBUtils.__Global.FreeAndNil(ref __temp10);
				HFunc = (SBHashFunction.TElHashFunction)__temp10;
			}
		}

		/// <summary>
		/// Same flow as Ed25519_Sign, except both the nonce and the challenge hash start with the
		/// context prefix, one length byte and the context. Ed25519ctx_Verify must be given the
		/// same context.
		/// </summary>
		public static void Ed25519ctx_Sign(byte[] Msg, int StartIndex, int Count, byte[] Context, byte[] PublicKey, 
	byte[] PrivateKey, byte[] Signature
)
		{
			SBHashFunction.TElHashFunction HFunc;
			byte[] Hash, r, h, ContextLen;
			SBEdMath.TSBGroupElement25519_P3 R = default(SBEdMath.TSBGroupElement25519_P3);

			if ((PrivateKey == null ? 0 : PrivateKey.Length) != SB_ED25519_RAW_KEY_LENGTH || (PublicKey == null ? 0 : PublicKey.Length) != SB_ED25519_RAW_KEY_LENGTH)
			{
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadKeyParamLength);
			}

			// The context form needs 1 to 255 bytes, so null or empty is rejected here, while the
			// prehash form accepts empty. 255 is the most a single length byte can express.
			if ((Context == null ? 0 : Context.Length) == 0 || (Context == null ? 0 : Context.Length) > 255)
			{
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadContextParamLength);
			}


			if ((Signature == null ? 0 : Signature.Length) < SB_ED25519_SIGNATURE_LENGTH)
			{
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadSignatureParamLength);
			}

			HFunc = new SBHashFunction.TElHashFunction(28934, (SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				HFunc.Update(PrivateKey);
				Hash = HFunc.Finish();

				Hash[0] = (byte)(Hash[0] & (byte)248);
				Hash[31] = (byte)(Hash[31] & (byte)63 | (byte)SB_ED25519_SIGNATURE_LENGTH);

				HFunc.Reset();

				HFunc.Update((byte[])SB_ED25519_CTX_SEED);
				// The length fits in one byte because of the 255 check; for example, a 10-byte
				// context yields the byte 0x0A. The array is kept for reuse in the challenge pass.
				ContextLen = SBUtils.__Global.GetByteArrayFromByte((byte)(Context == null ? 0 : Context.Length));
				HFunc.Update(ContextLen);
				HFunc.Update(Context);

				HFunc.Update(Hash, SB_ED25519_RAW_KEY_LENGTH, SB_ED25519_RAW_KEY_LENGTH);
				HFunc.Update(Msg, StartIndex, Count);
				r = HFunc.Finish();

				SBEdMath.__Global.SC25519_Reduce(r);
				SBEdMath.__Global.GE25519_ScalarMultFixedBase(ref R, r);
				SBEdMath.__Global.GE25519_P3_ToBytes(Signature, R);

				HFunc.Reset();

				// Prefix, length byte and context are fed again because Reset cleared them.
				// Without them h would differ from the verifier's and verification would fail.
				HFunc.Update((byte[])SB_ED25519_CTX_SEED);
				HFunc.Update(ContextLen);
				HFunc.Update(Context);

				HFunc.Update(Signature, 0, SB_ED25519_RAW_KEY_LENGTH);
				HFunc.Update(PublicKey, 0, SB_ED25519_RAW_KEY_LENGTH);
				HFunc.Update(Msg, StartIndex, Count);
				h = HFunc.Finish();

				SBEdMath.__Global.SC25519_Reduce(h);

				SBEdMath.__Global.SC25519_MulAdd(Signature, SB_ED25519_RAW_KEY_LENGTH, h, Hash, r);
			}
			finally
			{
				object __temp11 = (object)HFunc;
				SBUtils.__Global.FreeAndNil(ref __temp11);
				HFunc = (SBHashFunction.TElHashFunction)__temp11;
			}
		}

		/// <summary>
		/// Prehash variant. The message is first reduced to a 64-byte hash, or taken as that hash
		/// when MsgIsHash is true. That hash replaces the message in both the nonce and the
		/// challenge pass, behind the prehash prefix.
		/// </summary>
		public static void Ed25519ph_Sign(byte[] Msg, int StartIndex, int Count, bool MsgIsHash, byte[] Context, byte[] PublicKey, 
	byte[] PrivateKey, byte[] Signature
)
		{

			SBHashFunction.TElHashFunction HFunc;
			byte[] Hash, r, h, MsgHash, ContextLen;

			SBEdMath.TSBGroupElement25519_P3 R = default(SBEdMath.TSBGroupElement25519_P3);

			MsgHash = null;
			if ((PrivateKey == null ? 0 : PrivateKey.Length) != SB_ED25519_RAW_KEY_LENGTH || (PublicKey == null ? 0 : PublicKey.Length) != SB_ED25519_RAW_KEY_LENGTH)
			{
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadKeyParamLength);
			}

			// An empty or null context is allowed here; only lengths above 255 are rejected.
			if ((Context == null ? 0 : Context.Length) > 255)
			{
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadContextParamLength);
			}


			if ((Signature == null ? 0 : Signature.Length) < SB_ED25519_SIGNATURE_LENGTH)
			{
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadSignatureParamLength);
			}

			HFunc = new SBHashFunction.TElHashFunction(28934, (SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{

				// With MsgIsHash, Count must be exactly 64 or EElBasicCryptoError is thrown. The
				// 64 bytes are then copied into a fresh array.
				if (MsgIsHash)
				{
					// make sure msg hash size is correct
					if (Count != SB_ED25519_SIGNATURE_LENGTH)
					{
						throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadMessageHashLength);
					}

					SBUtils.__Global.SetLength(ref MsgHash, Count);
					SBUtils.__Global.SBMove(Msg, StartIndex, MsgHash, 0, Count);

				}
				else
				{
					// compute hash of the message
					HFunc.Update(Msg, StartIndex, Count);
					// The message hash uses the same hash object, which is then Reset so key
					// expansion starts from a clean state.
					MsgHash = HFunc.Finish();
					HFunc.Reset();

				}

				HFunc.Update(PrivateKey);
				Hash = HFunc.Finish();

				Hash[0] = (byte)(Hash[0] & (byte)248);
				Hash[31] = (byte)(Hash[31] & (byte)63 | (byte)SB_ED25519_SIGNATURE_LENGTH);

				HFunc.Reset();

				HFunc.Update((byte[])SB_ED25519_PH_SEED);
				ContextLen = SBUtils.__Global.GetByteArrayFromByte((byte)(Context == null ? 0 : Context.Length));
				HFunc.Update(ContextLen);
				HFunc.Update(Context);

				HFunc.Update(Hash, SB_ED25519_RAW_KEY_LENGTH, SB_ED25519_RAW_KEY_LENGTH);
				// MsgHash stands in for the message in both passes, and its full length is fed
				// each time.
				HFunc.Update(MsgHash);
				r = HFunc.Finish();

				SBEdMath.__Global.SC25519_Reduce(r);
				SBEdMath.__Global.GE25519_ScalarMultFixedBase(ref R, r);
				SBEdMath.__Global.GE25519_P3_ToBytes(Signature, R);

				HFunc.Reset();

				HFunc.Update((byte[])SB_ED25519_PH_SEED);
				HFunc.Update(ContextLen);
				HFunc.Update(Context);

				HFunc.Update(Signature, 0, SB_ED25519_RAW_KEY_LENGTH);
				HFunc.Update(PublicKey, 0, SB_ED25519_RAW_KEY_LENGTH);
				HFunc.Update(MsgHash);
				h = HFunc.Finish();

				SBEdMath.__Global.SC25519_Reduce(h);

				SBEdMath.__Global.SC25519_MulAdd(Signature, SB_ED25519_RAW_KEY_LENGTH, h, Hash, r);
			}
			finally
			{
				object __temp12 = (object)HFunc;
				SBUtils.__Global.FreeAndNil(ref __temp12);
				HFunc = (SBHashFunction.TElHashFunction)__temp12;
			}


		}

		/// <summary>
		/// Returns true only when the 32 bytes recomputed from h, the public key and S equal R in
		/// Signature bytes 0–31. The signature must be exactly 64 bytes here, unlike the signers,
		/// which accept longer buffers.
		/// </summary>
		public static bool Ed25519_Verify(byte[] Msg, int StartIndex, int Count, byte[] PublicKey, 
	byte[] Signature
)
		{
			bool Result;
			SBHashFunction.TElHashFunction HFunc;

			SBEdMath.TSBGroupElement25519_P3 A = default(SBEdMath.TSBGroupElement25519_P3);
			SBEdMath.TSBGroupElement25519_P2 R = default(SBEdMath.TSBGroupElement25519_P2);

			byte[] SigCopy2, Embedded;
			byte[] h;
			SigCopy2 = null;
			Embedded = null;
			if ((PublicKey == null ? 0 : PublicKey.Length) != SB_ED25519_RAW_KEY_LENGTH)
			{
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadPublicKeyParamLength);
			}

			if ((Signature == null ? 0 : Signature.Length) != SB_ED25519_SIGNATURE_LENGTH)
			{
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadSignatureParamLength);
			}

			HFunc = new SBHashFunction.TElHashFunction(28934, (SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{

				// Returns false without hashing if byte 63 has any of its top three bits set (mask
				// 0xE0), which keeps S below 2^253, or if the public key does not decode. The
				// finally block still frees the hash object on this early return.
				if ((Signature[63] & (byte)224) != 0 || !SBEdMath.__Global.GE25519_FromBytes_Negative_Vartime(ref A, PublicKey))
				{
					Result = false;

    
					return Result;
				}

				// S, bytes 32–63, is copied to its own 32-byte array for the scalar
				// multiplication.
				SBUtils.__Global.SetLength(ref SigCopy2, SB_ED25519_RAW_KEY_LENGTH);
				SBUtils.__Global.SBMove(Signature, SB_ED25519_RAW_KEY_LENGTH, SigCopy2, 0, SB_ED25519_RAW_KEY_LENGTH);

				// Recomputes the challenge the way the signer did: R, then the public key, then
				// the message.
				HFunc.Update(Signature, 0, SB_ED25519_RAW_KEY_LENGTH);
				HFunc.Update(PublicKey, 0, SB_ED25519_RAW_KEY_LENGTH);
				HFunc.Update(Msg, StartIndex, Count);
				h = HFunc.Finish();

				SBEdMath.__Global.SC25519_Reduce(h);

				// A single variable-time pass combines h with the decoded key point and S with the
				// base point. The result is encoded and compared with R.
				SBEdMath.__Global.GE25519_Double_ScalarMult_Vartime(ref R, h, A, SigCopy2);

				SBUtils.__Global.SetLength(ref Embedded, SB_ED25519_RAW_KEY_LENGTH);

				SBEdMath.__Global.GE25519_ToBytes(Embedded, R);

				// Only the first 32 bytes, the R half, are compared; S has already gone into the
				// computation.
				Result = SBUtils.__Global.CompareMem(Embedded, 0, Signature, 0, SB_ED25519_RAW_KEY_LENGTH);
			}
			finally
			{
				object __temp13 = (object)HFunc;
				SBUtils.__Global.FreeAndNil(ref __temp13);
				HFunc = (SBHashFunction.TElHashFunction)__temp13;
			}

			return Result;
		}

		/// <summary>
		/// Mirrors Ed25519_Verify, with the context prefix, length byte and context hashed ahead of
		/// R, the key and the message. The context must be 1–255 bytes, as in Ed25519ctx_Sign.
		/// </summary>
		public static bool Ed25519ctx_Verify(byte[] Msg, int StartIndex, int Count, byte[] Context, byte[] PublicKey, 
	byte[] Signature
)
		{
			bool Result;
			SBHashFunction.TElHashFunction HFunc;

			SBEdMath.TSBGroupElement25519_P3 A = default(SBEdMath.TSBGroupElement25519_P3);
			SBEdMath.TSBGroupElement25519_P2 R = default(SBEdMath.TSBGroupElement25519_P2);

			byte[] SigCopy2, Embedded;
			byte[] h;

			SigCopy2 = null;
			Embedded = null;
			if ((PublicKey == null ? 0 : PublicKey.Length) != SB_ED25519_RAW_KEY_LENGTH)
			{
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadPublicKeyParamLength);
			}

			if ((Signature == null ? 0 : Signature.Length) != SB_ED25519_SIGNATURE_LENGTH)
			{
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadSignatureParamLength);
			}

			if ((Context == null ? 0 : Context.Length) == 0 || (Context == null ? 0 : Context.Length) > 255)
			{
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadContextParamLength);
			}

			HFunc = new SBHashFunction.TElHashFunction(28934, (SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{

				if ((Signature[63] & (byte)224) != 0 || !SBEdMath.__Global.GE25519_FromBytes_Negative_Vartime(ref A, PublicKey))
				{
					Result = false;

    
					return Result;
				}

				SBUtils.__Global.SetLength(ref SigCopy2, SB_ED25519_RAW_KEY_LENGTH);
				SBUtils.__Global.SBMove(Signature, SB_ED25519_RAW_KEY_LENGTH, SigCopy2, 0, SB_ED25519_RAW_KEY_LENGTH);

				// This must be the context used at signing; any difference changes h and makes the
				// comparison fail.
				HFunc.Update((byte[])SB_ED25519_CTX_SEED);
				HFunc.Update(SBUtils.__Global.GetByteArrayFromByte((byte)(Context == null ? 0 : Context.Length)));
				HFunc.Update(Context);

				HFunc.Update(Signature, 0, SB_ED25519_RAW_KEY_LENGTH);
				HFunc.Update(PublicKey, 0, SB_ED25519_RAW_KEY_LENGTH);
				HFunc.Update(Msg, StartIndex, Count);
				h = HFunc.Finish();

				SBEdMath.__Global.SC25519_Reduce(h);

				SBEdMath.__Global.GE25519_Double_ScalarMult_Vartime(ref R, h, A, SigCopy2);

				SBUtils.__Global.SetLength(ref Embedded, SB_ED25519_RAW_KEY_LENGTH);

				SBEdMath.__Global.GE25519_ToBytes(Embedded, R);

				Result = SBUtils.__Global.CompareMem(Embedded, 0, Signature, 0, SB_ED25519_RAW_KEY_LENGTH);
			}
			finally
			{
				object __temp14 = (object)HFunc;
				SBUtils.__Global.FreeAndNil(ref __temp14);
				HFunc = (SBHashFunction.TElHashFunction)__temp14;
			}

			return Result;
		}

		/// <summary>
		/// Prehash counterpart of Ed25519_Verify. MsgHash is built as in Ed25519ph_Sign and hashed
		/// in place of the message.
		/// </summary>
		public static bool Ed25519ph_Verify(byte[] Msg, int StartIndex, int Count, bool MsgIsHash, byte[] Context, byte[] PublicKey, 
	byte[] Signature
)
		{

			bool Result;
			SBHashFunction.TElHashFunction HFunc;

			SBEdMath.TSBGroupElement25519_P3 A = default(SBEdMath.TSBGroupElement25519_P3);
			SBEdMath.TSBGroupElement25519_P2 R = default(SBEdMath.TSBGroupElement25519_P2);

			byte[] SigCopy2, Embedded;
			byte[] h, MsgHash;

			SigCopy2 = null;
			Embedded = null;
			MsgHash = null;

			Result = false;

			if ((PublicKey == null ? 0 : PublicKey.Length) != SB_ED25519_RAW_KEY_LENGTH)
			{
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadPublicKeyParamLength);
			}

			if ((Signature == null ? 0 : Signature.Length) != SB_ED25519_SIGNATURE_LENGTH)
			{
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadSignatureParamLength);
			}


			if ((Context == null ? 0 : Context.Length) > 255)
			{
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadContextParamLength);
			}

			HFunc = new SBHashFunction.TElHashFunction(28934, (SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{

				// The signature and key checks run before the MsgIsHash length check, so a
				// malformed signature returns false even when Count is wrong.
				if ((Signature[63] & (byte)224) != 0 || !SBEdMath.__Global.GE25519_FromBytes_Negative_Vartime(ref A, PublicKey))
				{
					return Result;
				}

				if (MsgIsHash)
				{
					// A Count other than 64 throws from inside the try block, and the finally
					// block still frees HFunc.
					if (Count != SB_ED25519_SIGNATURE_LENGTH)
					{
						throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadMessageHashLength);
					}

					SBUtils.__Global.SetLength(ref MsgHash, Count);
					SBUtils.__Global.SBMove(Msg, StartIndex, MsgHash, 0, Count);

				}
				else
				{
					// compute hash of the message
					HFunc.Update(Msg, StartIndex, Count);
					MsgHash = HFunc.Finish();
					// Reset before the challenge pass so the message-hash input does not carry
					// over.
					HFunc.Reset();
				}
				SBUtils.__Global.SetLength(ref SigCopy2, SB_ED25519_RAW_KEY_LENGTH);
				SBUtils.__Global.SBMove(Signature, SB_ED25519_RAW_KEY_LENGTH, SigCopy2, 0, SB_ED25519_RAW_KEY_LENGTH);
				HFunc.Update((byte[])SB_ED25519_PH_SEED);
				HFunc.Update(SBUtils.__Global.GetByteArrayFromByte((byte)(Context == null ? 0 : Context.Length)));
				HFunc.Update(Context);

				HFunc.Update(Signature, 0, SB_ED25519_RAW_KEY_LENGTH);
				HFunc.Update(PublicKey, 0, SB_ED25519_RAW_KEY_LENGTH);
				HFunc.Update(MsgHash);
				h = HFunc.Finish();

				SBEdMath.__Global.SC25519_Reduce(h);

				SBEdMath.__Global.GE25519_Double_ScalarMult_Vartime(ref R, h, A, SigCopy2);

				SBUtils.__Global.SetLength(ref Embedded, SB_ED25519_RAW_KEY_LENGTH);

				SBEdMath.__Global.GE25519_ToBytes(Embedded, R);

				Result = SBUtils.__Global.CompareMem(Embedded, 0, Signature, 0, SB_ED25519_RAW_KEY_LENGTH);
			}
			finally
			{
				object __temp15 = (object)HFunc;
				SBUtils.__Global.FreeAndNil(ref __temp15);
				HFunc = (SBHashFunction.TElHashFunction)__temp15;
			}

			return Result;
		}

		/// <summary>
		/// Hashes the 32-byte private key, clamps the first 32 bytes as signing does, and writes
		/// their fixed-base multiple as the 32-byte public key. The upper half of the hash is not
		/// used here.
		/// </summary>
		public static void Ed25519_DerivePublicFromPrivateKey(byte[] PrivateKey, byte[] PublicKey
)
		{
			SBHashFunction.TElHashFunction HFunc;
			byte[] Hash;
			SBEdMath.TSBGroupElement25519_P3 R = default(SBEdMath.TSBGroupElement25519_P3);

			if ((PrivateKey == null ? 0 : PrivateKey.Length) != SB_ED25519_RAW_KEY_LENGTH || (PublicKey == null ? 0 : PublicKey.Length) != SB_ED25519_RAW_KEY_LENGTH )
			{
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadKeyParamLength);
			}

			HFunc = new SBHashFunction.TElHashFunction(28934, (SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				HFunc.Update(PrivateKey);
				Hash = HFunc.Finish();

				Hash[0] = (byte)(Hash[0] & (byte)248);
				Hash[31] = (byte)(Hash[31] & (byte)63 | (byte)SB_ED25519_SIGNATURE_LENGTH);

				SBEdMath.__Global.GE25519_ScalarMultFixedBase(ref R, Hash);
				SBEdMath.__Global.GE25519_P3_ToBytes(PublicKey, R);

			}
			finally
			{
				object __temp16 = (object)HFunc;
				SBUtils.__Global.FreeAndNil(ref __temp16);
				HFunc = (SBHashFunction.TElHashFunction)__temp16;
			}

		}

		/// <summary>
		/// Fills PrivateKey with 32 random bytes from SBRndGenerate and derives PublicKey from
		/// them. Both buffers must already be 32 bytes and are overwritten in place.
		/// </summary>
		public static void Ed25519_GenerateKeys(byte[] PublicKey, 
	byte[] PrivateKey
)
		{
			if ((PrivateKey == null ? 0 : PrivateKey.Length) != SB_ED25519_RAW_KEY_LENGTH || (PublicKey == null ? 0 : PublicKey.Length) != SB_ED25519_RAW_KEY_LENGTH)
			{
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadKeyParamLength);
			}

			SBRandom.__Global.SBRndGenerate(PrivateKey, 0, SB_ED25519_RAW_KEY_LENGTH);
			SBEdDSA.__Global.Ed25519_DerivePublicFromPrivateKey(PrivateKey, PublicKey);
		}


		/// <summary>
		/// Ed448 with an optional context of up to 255 bytes, where null or empty is allowed. Three
		/// passes, for key expansion, nonce and challenge, each initialise H with argument 32 and
		/// finalise as SHAKE to 114 bytes. Signature must be exactly 114 bytes.
		/// </summary>
		public static void Ed448_Sign(byte[] Msg, int StartIndex, int Count, byte[] Context, byte[] PublicKey, 
	byte[] PrivateKey, byte[] Signature
)
		{
			SBSHA3.TSHA3Context H = default(SBSHA3.TSHA3Context);
			uint[] r, h, s;
			SBEdMath.TSBGroupElement448_Extensible R = default(SBEdMath.TSBGroupElement448_Extensible);
			byte[] Hash, HashR, HashS, ContextLen, SSerialized;

			if ((PrivateKey == null ? 0 : PrivateKey.Length) != SB_ED448_RAW_KEY_LENGTH || (PublicKey == null ? 0 : PublicKey.Length) != SB_ED448_RAW_KEY_LENGTH )
			{
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadKeyParamLength);
			}

			if ((Context == null ? 0 : Context.Length) > 255)
			{
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadContextParamLength);
			}

			if ((Signature == null ? 0 : Signature.Length) != SB_ED448_SIGNATURE_LENGTH)
			{
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadSignatureParamLength);
			}

			r = null;
			h = null;
			s = null;
			SSerialized = null;

			// Hash kPriv into (s, iv), s is 57 bytes
			SBSHA3.__Global.InitializeSHA3(ref H, SB_ED25519_RAW_KEY_LENGTH);
			// Absorbs the 57 key bytes that the length check above guaranteed.
			SBSHA3.__Global.HashSHA3(ref H, PrivateKey, 0, SB_ED448_RAW_KEY_LENGTH);
			Hash = SBSHA3.__Global.FinalizeSHAKE(ref H, SB_ED448_SIGNATURE_LENGTH);

			// Clamp the scalar
			Hash[0] = (byte)(Hash[0] & (byte)252);
			// Clamping clears the low two bits of byte 0 (0xFF becomes 0xFC) and sets the top bit
			// of byte 55. The clamped bytes are then read into the 14-word scalar s.
			Hash[55] = (byte)(Hash[55] | (byte)128);
			SBUtils.__Global.SetLength(ref s, 14);
			SBEdMath.__Global.SC448_BarrettDeserialize(ref s, Hash);

			SBSHA3.__Global.InitializeSHA3(ref H, SB_ED25519_RAW_KEY_LENGTH);
			// Nonce input is the plain-form prefix, the context length byte, the context, the
			// upper 57 bytes of the expanded key (offset 57), and the message.
			SBSHA3.__Global.HashSHA3(ref H, (byte[])SB_ED448_SEED, 0, (uint)SB_ED448_SEED.Length());
			ContextLen = SBUtils.__Global.GetByteArrayFromByte((byte)(Context == null ? 0 : Context.Length));
			SBSHA3.__Global.HashSHA3(ref H, ContextLen, 0, (uint)(ContextLen == null ? 0 : ContextLen.Length));
			SBSHA3.__Global.HashSHA3(ref H, Context, 0, (uint)(Context == null ? 0 : Context.Length));

			SBSHA3.__Global.HashSHA3(ref H, Hash, SB_ED448_RAW_KEY_LENGTH, SB_ED448_RAW_KEY_LENGTH);
			SBSHA3.__Global.HashSHA3(ref H, Msg, StartIndex, (uint)Count);
			HashR = SBSHA3.__Global.FinalizeSHAKE(ref H, SB_ED448_SIGNATURE_LENGTH);
			SBUtils.__Global.SetLength(ref r, 14);
			// All 114 hash bytes are reduced into the 14-word nonce r. R = r·B is encoded into
			// Signature bytes 0–56 before the challenge pass reads them.
			SBEdMath.__Global.SC448_BarrettDeserializeAndReduce(ref r, HashR, HashR == null ? 0 : HashR.Length);
			SBEdMath.__Global.GE448_ScalarMultFixedBase(ref R, r, SBEdMath.TElFixedBaseTable448.GetInstance());
			SBEdMath.__Global.GE448_Extensible_ToBytes(Signature, R);

			// Compute h = H(R,A,M)
			SBSHA3.__Global.InitializeSHA3(ref H, SB_ED25519_RAW_KEY_LENGTH);
			SBSHA3.__Global.HashSHA3(ref H, (byte[])SB_ED448_SEED, 0, (uint)SB_ED448_SEED.Length());
			SBSHA3.__Global.HashSHA3(ref H, ContextLen, 0, (uint)(ContextLen == null ? 0 : ContextLen.Length));
			SBSHA3.__Global.HashSHA3(ref H, Context, 0, (uint)(Context == null ? 0 : Context.Length));

			// Challenge over the prefix, length byte, context, encoded R, public key and message,
			// reduced into h.
			SBSHA3.__Global.HashSHA3(ref H, Signature, 0, SB_ED448_RAW_KEY_LENGTH);
			SBSHA3.__Global.HashSHA3(ref H, PublicKey, 0, SB_ED448_RAW_KEY_LENGTH);
			SBSHA3.__Global.HashSHA3(ref H, Msg, StartIndex, (uint)Count);
			HashS = SBSHA3.__Global.FinalizeSHAKE(ref H, SB_ED448_SIGNATURE_LENGTH);

			SBUtils.__Global.SetLength(ref h, 14);
			SBEdMath.__Global.SC448_BarrettDeserializeAndReduce(ref h, HashS, HashS == null ? 0 : HashS.Length);

			// Compute s = r + h*private key (exact)
			SBEdMath.__Global.SC448_BarrettMulOrMac(ref r, 14, h, 14, s, 14, 4294967295U /* $FFFFFFFF */);
			// r now holds the response scalar. It is serialised to 56 bytes and copied into
			// Signature bytes 57–112, and byte 113 is then zeroed to complete the 114-byte layout.
			SBUtils.__Global.SetLength(ref SSerialized, 56);
			SBEdMath.__Global.SC448_BarrettSerialize(ref SSerialized, r, 56);

			SBUtils.__Global.SBMove(SSerialized, 0, Signature, SB_ED448_RAW_KEY_LENGTH, 56);

			Signature[113] = (byte)(0);

		}

		/// <summary>
		/// Prehash variant of Ed448_Sign. The message becomes a 64-byte SHAKE output, or is taken
		/// directly when MsgIsHash is true. Both later passes use the prehash prefix with that
		/// 64-byte value in place of the message.
		/// </summary>
		public static void Ed448ph_Sign(byte[] Msg, int StartIndex, int Count, bool MsgIsHash, byte[] Context, byte[] PublicKey,
	byte[] PrivateKey, byte[] Signature
)
		{

			SBSHA3.TSHA3Context H;
			uint[] r, h, s;
			SBEdMath.TSBGroupElement448_Extensible R;
			byte[] Hash, HashR, HashS, ContextLen, SSerialized, MsgHash;

			H = default(TSHA3Context);
			R = default(TSBGroupElement448_Extensible);

			if ((PrivateKey == null ? 0 : PrivateKey.Length) != SB_ED448_RAW_KEY_LENGTH || (PublicKey == null ? 0 : PublicKey.Length) != SB_ED448_RAW_KEY_LENGTH)
			{
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadKeyParamLength);
			}

			if ((Context == null ? 0 : Context.Length) > 255)
			{
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadContextParamLength);
			}

			if ((Signature == null ? 0 : Signature.Length) != SB_ED448_SIGNATURE_LENGTH)
			{
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadSignatureParamLength);
			}


			r = null;
			h = null;
			s = null;

			MsgHash = null;
			SSerialized = null;


			// With MsgIsHash, Count must be exactly 64 or EElBasicCryptoError is thrown; the bytes
			// are then copied into MsgHash.
			if (MsgIsHash)
			{
				if (Count != SB_ED25519_SIGNATURE_LENGTH)
				{
					throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadMessageHashLength);
				}

				SBUtils.__Global.SetLength(ref MsgHash, Count);
				SBUtils.__Global.SBMove(Msg, StartIndex, MsgHash, 0, Count);
			}
			else
			{
				// hash msg into MsgHash

				SBSHA3.__Global.InitializeSHA3(ref H, SB_ED25519_RAW_KEY_LENGTH);
				SBSHA3.__Global.HashSHA3(ref H, Msg, StartIndex, (uint)Count);
				// Finalised at 64 bytes, the same length a caller-supplied hash must have.
				MsgHash = SBSHA3.__Global.FinalizeSHAKE(ref H, SB_ED25519_SIGNATURE_LENGTH);
			}

			// Hash kPriv into (s, iv), s is 57 bytes
			SBSHA3.__Global.InitializeSHA3(ref H, SB_ED25519_RAW_KEY_LENGTH);
			SBSHA3.__Global.HashSHA3(ref H, PrivateKey, 0, SB_ED448_RAW_KEY_LENGTH);
			Hash = SBSHA3.__Global.FinalizeSHAKE(ref H, SB_ED448_SIGNATURE_LENGTH);

			// Clamp the scalar
			Hash[0] = (byte)(Hash[0] & (byte)252);

			Hash[55] = (byte)(Hash[55] | (byte)128);
			SBUtils.__Global.SetLength(ref s, 14);
			SBEdMath.__Global.SC448_BarrettDeserialize(ref s, Hash);

			SBSHA3.__Global.InitializeSHA3(ref H, SB_ED25519_RAW_KEY_LENGTH);
			// H is re-initialised before every pass because the context still holds the state
			// absorbed in the previous one.
			SBSHA3.__Global.HashSHA3(ref H, (byte[])SB_ED448_PH_SEED, 0, (uint)SB_ED448_PH_SEED.Length());
			ContextLen = SBUtils.__Global.GetByteArrayFromByte((byte)(Context == null ? 0 : Context.Length));
			SBSHA3.__Global.HashSHA3(ref H, ContextLen, 0, (uint)(ContextLen == null ? 0 : ContextLen.Length));
			SBSHA3.__Global.HashSHA3(ref H, Context, 0, (uint)(Context == null ? 0 : Context.Length));

			SBSHA3.__Global.HashSHA3(ref H, Hash, SB_ED448_RAW_KEY_LENGTH, SB_ED448_RAW_KEY_LENGTH);
			SBSHA3.__Global.HashSHA3(ref H, MsgHash, 0, (uint)(MsgHash == null ? 0 : MsgHash.Length));
			HashR = SBSHA3.__Global.FinalizeSHAKE(ref H, SB_ED448_SIGNATURE_LENGTH);
			SBUtils.__Global.SetLength(ref r, 14);
			SBEdMath.__Global.SC448_BarrettDeserializeAndReduce(ref r, HashR, HashR == null ? 0 : HashR.Length);
			SBEdMath.__Global.GE448_ScalarMultFixedBase(ref R, r, SBEdMath.TElFixedBaseTable448.GetInstance());
			SBEdMath.__Global.GE448_Extensible_ToBytes(Signature, R);

			// Compute h = H(R,A,M)
			SBSHA3.__Global.InitializeSHA3(ref H, SB_ED25519_RAW_KEY_LENGTH);
			SBSHA3.__Global.HashSHA3(ref H, (byte[])SB_ED448_PH_SEED, 0, (uint)SB_ED448_PH_SEED.Length());
			SBSHA3.__Global.HashSHA3(ref H, ContextLen, 0, (uint)(ContextLen == null ? 0 : ContextLen.Length));
			SBSHA3.__Global.HashSHA3(ref H, Context, 0, (uint)(Context == null ? 0 : Context.Length));

			SBSHA3.__Global.HashSHA3(ref H, Signature, 0, SB_ED448_RAW_KEY_LENGTH);
			SBSHA3.__Global.HashSHA3(ref H, PublicKey, 0, SB_ED448_RAW_KEY_LENGTH);
			SBSHA3.__Global.HashSHA3(ref H, MsgHash, 0, (uint)(MsgHash == null ? 0 : MsgHash.Length));
			HashS = SBSHA3.__Global.FinalizeSHAKE(ref H, SB_ED448_SIGNATURE_LENGTH);
			SBUtils.__Global.SetLength(ref h, 14);
			SBEdMath.__Global.SC448_BarrettDeserializeAndReduce(ref h, HashS, HashS == null ? 0 : HashS.Length);

			// Compute s = r + h*private key (exact)
			SBEdMath.__Global.SC448_BarrettMulOrMac(ref r, 14, h, 14, s, 14, 4294967295U /* $FFFFFFFF */);

			SBUtils.__Global.SetLength(ref SSerialized, 56);
			SBEdMath.__Global.SC448_BarrettSerialize(ref SSerialized, r, 56);

			SBUtils.__Global.SBMove(SSerialized, 0, Signature, SB_ED448_RAW_KEY_LENGTH, 56);

			Signature[113] = (byte)(0);

		}

		/// <summary>
		/// Recomputes h from the prefix, context, R, the key and the message. Returns true when the
		/// doubled s·B equals the doubled sum of h times the key point and R, all in twisted form.
		/// Bad lengths throw; a nonzero last byte, an undecodable point or an s that fails to
		/// deserialize returns false.
		/// </summary>
		public static bool Ed448_Verify(byte[] Msg, int StartIndex, int Count, byte[] Context, byte[] PublicKey, 
	byte[] Signature
)
		{
			SBSHA3.TSHA3Context H = default(SBSHA3.TSHA3Context);
			SBEdMath.TSBGroupElement448_TwistedExtensible Tmp = default(SBEdMath.TSBGroupElement448_TwistedExtensible), Tmp2 = default(SBEdMath.TSBGroupElement448_TwistedExtensible), rBase = default(SBEdMath.TSBGroupElement448_TwistedExtensible);
			SBEdMath.TSBGroupElement448_TwistedProjectiveNiels pNiels = default(SBEdMath.TSBGroupElement448_TwistedProjectiveNiels);
			SBEdMath.TSBGroupElement448_Extensible PubKey = default(SBEdMath.TSBGroupElement448_Extensible);
			SBEdMath.TSBGroupElement448_Extensible R = default(SBEdMath.TSBGroupElement448_Extensible);
			uint[] s, h, rScalar;
			byte[] HashS, ContextLen, SigCopy2;

			bool Result;

			Result = false;

			if ((PublicKey == null ? 0 : PublicKey.Length) != SB_ED448_RAW_KEY_LENGTH )
			{
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadPublicKeyParamLength);
			}

			if ((Signature == null ? 0 : Signature.Length) != SB_ED448_SIGNATURE_LENGTH)
			{
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadSignatureParamLength);
			}



			if ((Context == null ? 0 : Context.Length) > 255)
			{
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadContextParamLength);
			}

			s = null;
			h = null;
			HashS = null;
			ContextLen = null;
			rScalar = null;

			SigCopy2 = null;

			// Byte 113 must be zero, and both the public key and R (bytes 0–56) must decode; the
			// || operator stops at the first failure.
			if (Signature[113] != 0 || !SBEdMath.__Global.GE448_Extensible_FromBytes(ref PubKey, PublicKey) 
				|| !SBEdMath.__Global.GE448_Extensible_FromBytes(ref R, Signature))
			{
				Result = false;

				return Result;
			}

			SBUtils.__Global.SetLength(ref SigCopy2, SB_ED448_RAW_KEY_LENGTH);
			SBUtils.__Global.SBMove(Signature, SB_ED448_RAW_KEY_LENGTH, SigCopy2, 0, SB_ED448_RAW_KEY_LENGTH);

			SBUtils.__Global.SetLength(ref s, 14);
			// s comes from a 57-byte copy of bytes 57–113, and a zero return from
			// SC448_BarrettDeserialize rejects the signature.
			if (SBEdMath.__Global.SC448_BarrettDeserialize(ref s, SigCopy2) == 0)
			{

				Result = false;

    
				return Result;
			}


			// Must be fed in the same order as Ed448_Sign: prefix, length byte, context, R, public
			// key, message.
			SBSHA3.__Global.InitializeSHA3(ref H, SB_ED25519_RAW_KEY_LENGTH);
			SBSHA3.__Global.HashSHA3(ref H, (byte[])SB_ED448_SEED, 0, (uint)SB_ED448_SEED.Length());
			ContextLen = SBUtils.__Global.GetByteArrayFromByte((byte)(Context == null ? 0 : Context.Length));
			SBSHA3.__Global.HashSHA3(ref H, ContextLen, 0, (uint)(ContextLen == null ? 0 : ContextLen.Length));
			SBSHA3.__Global.HashSHA3(ref H, Context, 0, (uint)(Context == null ? 0 : Context.Length));

			SBSHA3.__Global.HashSHA3(ref H, Signature, 0, SB_ED448_RAW_KEY_LENGTH);
			SBSHA3.__Global.HashSHA3(ref H, PublicKey, 0, SB_ED448_RAW_KEY_LENGTH);
			SBSHA3.__Global.HashSHA3(ref H, Msg, StartIndex, (uint)Count);
			HashS = SBSHA3.__Global.FinalizeSHAKE(ref H, SB_ED448_SIGNATURE_LENGTH);

			SBUtils.__Global.SetLength(ref h, 14);
			SBEdMath.__Global.SC448_BarrettDeserializeAndReduce(ref h, HashS, HashS == null ? 0 : HashS.Length);

			SBUtils.__Global.SetLength(ref rScalar, 14);
			SBEdMath.__Global.SC448_BarrettDeserialize(ref rScalar, Signature);


			// s·B is computed directly in twisted form over 448 bits using the shared fixed-base
			// table.
			SBEdMath.__Global.GE448_ScalarMultTwistedFixedBase(ref rBase, s, 448, SBEdMath.TElFixedBaseTable448.GetInstance());
			SBEdMath.__Global.GE448_TwistEven(ref Tmp, PubKey); // A on twisted curve

			// Tmp becomes h times the twisted key. The twisted R is converted to projective Niels
			// form so it can be added to Tmp.
			SBEdMath.__Global.GE448_ScalarMultTwisted(ref Tmp, h);


			SBEdMath.__Global.GE448_TwistEven(ref Tmp2, R);
			SBEdMath.__Global.GE448_TwistedExtensibleToTwistedPNiels(ref pNiels, Tmp2);
			SBEdMath.__Global.GE448_AddTwistedPNielsToTwistedExtensible(ref Tmp, pNiels);


			// Both sides are doubled the same way before the equality test.
			SBEdMath.__Global.GE448_DoubleTwistedExtensible(ref rBase);
			SBEdMath.__Global.GE448_DoubleTwistedExtensible(ref Tmp);

			Result = SBEdMath.__Global.GE448_EqualTwistedExtensible(Tmp, rBase);


			return Result;
		}

		/// <summary>
		/// Prehash counterpart of Ed448_Verify. The signature checks run before the MsgIsHash
		/// length check, so a malformed signature returns false even when Count is not 64.
		/// </summary>
		public static bool Ed448ph_Verify(byte[] Msg, int StartIndex, int Count, bool MsgIsHash, byte[] Context, byte[] PublicKey,
	byte[] Signature
)
		{

			SBSHA3.TSHA3Context H;
			SBEdMath.TSBGroupElement448_TwistedExtensible Tmp, Tmp2, rBase;
			SBEdMath.TSBGroupElement448_TwistedProjectiveNiels pNiels;
			SBEdMath.TSBGroupElement448_Extensible PubKey, R;
			uint[] s, h, rScalar;

			byte[] SigCopy2, HashS, ContextLen, MsgHash;

			bool Result;

			H = default(TSHA3Context);
			Tmp = default(TSBGroupElement448_TwistedExtensible);
			Tmp2 = default(TSBGroupElement448_TwistedExtensible);
			rBase = default(TSBGroupElement448_TwistedExtensible);

			pNiels = default(TSBGroupElement448_TwistedProjectiveNiels);

			PubKey = default(TSBGroupElement448_Extensible);
			R = default(TSBGroupElement448_Extensible);

			s = null;
			h = null;
			rScalar = null;

			HashS = null;
			ContextLen = null;
			SigCopy2 = null;

			MsgHash = null;

			Result = false;

			if ((PublicKey == null ? 0 : PublicKey.Length) != SB_ED448_RAW_KEY_LENGTH )
			{
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadPublicKeyParamLength);
			}

			if ((Signature == null ? 0 : Signature.Length) != SB_ED448_SIGNATURE_LENGTH)
			{
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadSignatureParamLength);
			}

			if ((Context == null ? 0 : Context.Length) > 255)
			{
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadContextParamLength);
			}

			if (Signature[113] != 0 || !SBEdMath.__Global.GE448_Extensible_FromBytes(ref PubKey, PublicKey) || !SBEdMath.__Global.GE448_Extensible_FromBytes(ref R, Signature))
			{
				Result = false;

				return Result;
			}

			SBUtils.__Global.SetLength(ref SigCopy2, SB_ED448_RAW_KEY_LENGTH);
			SBUtils.__Global.SBMove(Signature, SB_ED448_RAW_KEY_LENGTH, SigCopy2, 0, SB_ED448_RAW_KEY_LENGTH);

			SBUtils.__Global.SetLength(ref s, 14);
			if (SBEdMath.__Global.SC448_BarrettDeserialize(ref s, SigCopy2) == 0)
			{

				Result = false;

    
				return Result;
			}

			if (MsgIsHash)
			{
				if (Count != SB_ED25519_SIGNATURE_LENGTH)
				{
					throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadMessageHashLength);
				}

				SBUtils.__Global.SetLength(ref MsgHash, Count);
				SBUtils.__Global.SBMove(Msg, StartIndex, MsgHash, 0, Count);
			}
			else
			{
				// hash msg into MsgHash
				SBSHA3.__Global.InitializeSHA3(ref H, SB_ED25519_RAW_KEY_LENGTH);
				// A full message is hashed to 64 bytes exactly as Ed448ph_Sign does, so the same
				// input yields the same MsgHash.
				SBSHA3.__Global.HashSHA3(ref H, (byte[])Msg, (int)StartIndex, (uint)Count);
				MsgHash = SBSHA3.__Global.FinalizeSHAKE(ref H, SB_ED25519_SIGNATURE_LENGTH);
			}


			SBSHA3.__Global.InitializeSHA3(ref H, SB_ED25519_RAW_KEY_LENGTH);
			SBSHA3.__Global.HashSHA3(ref H, (byte[])SB_ED448_PH_SEED, 0, (uint)SB_ED448_PH_SEED.Length());
			ContextLen = SBUtils.__Global.GetByteArrayFromByte((byte)(Context == null ? 0 : Context.Length));
			SBSHA3.__Global.HashSHA3(ref H, ContextLen, 0, (uint)(ContextLen == null ? 0 : ContextLen.Length));
			SBSHA3.__Global.HashSHA3(ref H, Context, 0, (uint)(Context == null ? 0 : Context.Length));

			SBSHA3.__Global.HashSHA3(ref H, (byte[])Signature, 0, SB_ED448_RAW_KEY_LENGTH);
			SBSHA3.__Global.HashSHA3(ref H, (byte[])PublicKey, 0, SB_ED448_RAW_KEY_LENGTH);
			SBSHA3.__Global.HashSHA3(ref H, MsgHash, 0, (uint)(MsgHash == null ? 0 : MsgHash.Length));
			HashS = SBSHA3.__Global.FinalizeSHAKE(ref H, SB_ED448_SIGNATURE_LENGTH);

			SBUtils.__Global.SetLength(ref h, 14);
			SBEdMath.__Global.SC448_BarrettDeserializeAndReduce(ref h, HashS, HashS == null ? 0 : HashS.Length);

			SBUtils.__Global.SetLength(ref rScalar, 14);
			SBEdMath.__Global.SC448_BarrettDeserialize(ref rScalar, Signature);


			SBEdMath.__Global.GE448_ScalarMultTwistedFixedBase(ref rBase, s, 448, SBEdMath.TElFixedBaseTable448.GetInstance());
			SBEdMath.__Global.GE448_TwistEven(ref Tmp, PubKey); // A on twisted curve

			SBEdMath.__Global.GE448_ScalarMultTwisted(ref Tmp, h);


			SBEdMath.__Global.GE448_TwistEven(ref Tmp2, R);
			SBEdMath.__Global.GE448_TwistedExtensibleToTwistedPNiels(ref pNiels, Tmp2);
			SBEdMath.__Global.GE448_AddTwistedPNielsToTwistedExtensible(ref Tmp, pNiels);


			SBEdMath.__Global.GE448_DoubleTwistedExtensible(ref rBase);
			SBEdMath.__Global.GE448_DoubleTwistedExtensible(ref Tmp);

			Result = SBEdMath.__Global.GE448_EqualTwistedExtensible(Tmp, rBase);
			return Result;
		}

		/// <summary>
		/// Expands the 57-byte private key to 114 bytes and clamps it as Ed448_Sign does. It then
		/// writes the encoded fixed-base multiple of the resulting scalar into the 57-byte
		/// PublicKey.
		/// </summary>
		public static void Ed448_DerivePublicFromPrivateKey(byte[] PrivateKey, byte[] PublicKey
)
		{
			SBSHA3.TSHA3Context H;
			SBEdMath.TSBGroupElement448_Extensible res;
			uint[] Scal;
			byte[] Hash;

			H = default(TSHA3Context);
			res = default(TSBGroupElement448_Extensible);

			if ((PrivateKey == null ? 0 : PrivateKey.Length) != SB_ED448_RAW_KEY_LENGTH || (PublicKey == null ? 0 : PublicKey.Length) != SB_ED448_RAW_KEY_LENGTH )
			{
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadKeyParamLength);
			}

			// Hash kPriv into (s, iv), s is 57 bytes
			SBSHA3.__Global.InitializeSHA3(ref H, SB_ED25519_RAW_KEY_LENGTH);
			SBSHA3.__Global.HashSHA3(ref H, (byte[])PrivateKey, 0, SB_ED448_RAW_KEY_LENGTH);
			Hash = SBSHA3.__Global.FinalizeSHAKE(ref H, SB_ED448_SIGNATURE_LENGTH);

			// Clamp the scalar
			Hash[0] = (byte)(Hash[0] & (byte)252);
			Hash[55] = (byte)(Hash[55] | (byte)128);
			Scal = null;
			SBUtils.__Global.SetLength(ref Scal, 14);
			SBEdMath.__Global.SC448_BarrettDeserialize(ref Scal, Hash);

			SBEdMath.__Global.GE448_ScalarMultFixedBase(ref res, Scal, SBEdMath.TElFixedBaseTable448.GetInstance());
			SBEdMath.__Global.GE448_Extensible_ToBytes(PublicKey, res);

		}

		/// <summary>
		/// Fills the 57-byte PrivateKey with random bytes and derives PublicKey in place; neither
		/// buffer is resized.
		/// </summary>
		public static void Ed448_GenerateKeys(byte[] PublicKey,
	byte[] PrivateKey
)
		{

			if ((PrivateKey == null ? 0 : PrivateKey.Length) != SB_ED448_RAW_KEY_LENGTH || (PublicKey == null ? 0 : PublicKey.Length) != SB_ED448_RAW_KEY_LENGTH )
			{
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadKeyParamLength);
			}

			SBRandom.__Global.SBRndGenerate(PrivateKey, 0, SB_ED448_RAW_KEY_LENGTH);
			SBEdDSA.__Global.Ed448_DerivePublicFromPrivateKey(PrivateKey, PublicKey);
		}

		// Goldilocks functions
		public static void Goldilocks_DerivePrivateKey(byte[] Proto, byte[] PrivateKey
)
		{
			// Builds the 144-byte private key from a 32-byte proto seed. The seed is stored at
			// offset 112, its derivepk-labelled hash becomes the scalar at bytes 0–55, and the
			// public key derived from that scalar goes to bytes 56–111.
			SBHashFunction.TElHashFunction Oracle;
			byte[] HashOut;
			uint[] Proto448;
			SBEdMath.TSBGroupElement448_TwistedExtensible pub = default(SBEdMath.TSBGroupElement448_TwistedExtensible);
			SBEdMath.TSBFieldElement448 PubAsFE = default(SBEdMath.TSBFieldElement448);
			byte[] PublicKey;

			if (((Proto == null ? 0 : Proto.Length) != SB_ED25519_RAW_KEY_LENGTH) || ((PrivateKey == null ? 0 : PrivateKey.Length) != SB_GOLDILOCKS_PRIVATE_KEY_LENGTH))
			{
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadKeyParamLength);
			}

			// The seed is placed in bytes 112–143, where Goldilocks_Sign reads it for the nonce.
			SBUtils.__Global.SBMove(Proto, 0, PrivateKey, SB_GOLDILOCKS_SIGNATURE_LENGTH, SB_ED25519_RAW_KEY_LENGTH);


			Oracle = new SBHashFunction.TElHashFunction(28934, (SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				Oracle.Update((byte[])SB_GOLDILOCKS_DERIVEPK_SEED);
				Oracle.Update(Proto);
				HashOut = Oracle.Finish();

				Proto448 = null;
				SBUtils.__Global.SetLength(ref Proto448, 14);

				// The whole hash output is reduced into 14 32-bit words (14 * 4 = 56 bytes) and
				// then serialised into the start of PrivateKey.
				SBEdMath.__Global.SC448_BarrettDeserializeAndReduce(ref Proto448, HashOut, HashOut == null ? 0 : HashOut.Length);
				SBEdMath.__Global.SC448_BarrettSerialize(ref PrivateKey, Proto448, 14 * 4);

				// The public point uses the Goldilocks table rather than the Ed448 one, and is
				// untwisted, doubled and encoded as a 56-byte field element.
				SBEdMath.__Global.GE448_ScalarMultTwistedFixedBase(ref pub, Proto448, 448, SBEdMath.TElFixedBaseTable448.GetGoldilocksInstance());

				SBEdMath.__Global.GE448_UntwistAndDoubleAndSerialize(ref PubAsFE, pub);
				PublicKey = null;
				SBUtils.__Global.SetLength(ref PublicKey, SB_GOLDILOCKS_RAW_KEY_LENGTH);
				SBEdMath.__Global.FE448_ToBytes(PublicKey, PubAsFE);
				SBUtils.__Global.SBMove(PublicKey, 0, PrivateKey, SB_GOLDILOCKS_PUBLIC_KEY_LENGTH, SB_GOLDILOCKS_PUBLIC_KEY_LENGTH);

			}
			finally
			{
				object __temp29 = (object)Oracle;
				SBUtils.__Global.FreeAndNil(ref __temp29);
				Oracle = (SBHashFunction.TElHashFunction)__temp29;
			}
		}

		/// <summary>
		/// No curve arithmetic is done: the public key is copied out of bytes 56–111 of the private
		/// key.
		/// </summary>
		public static void Goldilocks_GetPublicKeyFromPrivateKey(byte[] PrivateKey, byte[] PublicKey
)
		{
			if ((PrivateKey == null ? 0 : PrivateKey.Length) != SB_GOLDILOCKS_PRIVATE_KEY_LENGTH)
			{
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadSecretKeyParamLength);
			}

			if ((PublicKey == null ? 0 : PublicKey.Length) != SB_GOLDILOCKS_PUBLIC_KEY_LENGTH)
			{
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadPublicKeyParamLength);
			}

			SBUtils.__Global.SBMove(PrivateKey, SB_GOLDILOCKS_PUBLIC_KEY_LENGTH, PublicKey, 0, SB_GOLDILOCKS_PUBLIC_KEY_LENGTH);
		}

		/// <summary>
		/// Signs with a 144-byte Goldilocks private key into the first 112 bytes of Signature,
		/// which may be longer. The nonce comes from the stored proto seed and the message, so
		/// signing is deterministic.
		/// </summary>
		public static void Goldilocks_Sign(byte[] Msg, int StartIndex, int Count, byte[] PrivateKey, 
	byte[] Signature
)
		{
			SBHashFunction.TElHashFunction Oracle;
			uint[] ar, NonceScalar, ChallengeScalar;
			byte[] OracleOut, Hm;
			SBEdMath.TSBFieldElement448 e = default(SBEdMath.TSBFieldElement448);
			uint s;
			SBEdMath.TSBGroupElement448_TwistedExtensible pub = default(SBEdMath.TSBGroupElement448_TwistedExtensible);

			if ((PrivateKey == null ? 0 : PrivateKey.Length) != SB_GOLDILOCKS_PRIVATE_KEY_LENGTH)
			{
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadSecretKeyParamLength);
			}

			if ((Signature == null ? 0 : Signature.Length) < SB_GOLDILOCKS_SIGNATURE_LENGTH)
			{
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadSignatureParamLength);
			}

			Oracle = new SBHashFunction.TElHashFunction(28934, (SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				// r = HASH(right(sk,appendix) || m)
				ar = null;
				NonceScalar = null;
				ChallengeScalar = null;
				SBUtils.__Global.SetLength(ref ar, 14);
				SBUtils.__Global.SetLength(ref NonceScalar, 14);
				SBUtils.__Global.SetLength(ref ChallengeScalar, 14);
				// The scalar in bytes 0–55 must deserialize; a zero return throws
				// SEDDSAInvalidSecretKey.
				if (SBEdMath.__Global.SC448_BarrettDeserialize(ref ar, PrivateKey) == 0)
				{
					throw new SBBaseClasses.EElBasicCryptoError(SEDDSAInvalidSecretKey);
				}

				// Behind the signonce label, the seed in bytes 112–143 is hashed both before and
				// after the message.
				Oracle.Update((byte[])SB_GOLDILOCKS_SIGNONCE_SEED);
				Oracle.Update(PrivateKey, SB_GOLDILOCKS_SIGNATURE_LENGTH, SB_ED25519_RAW_KEY_LENGTH);
				Oracle.Update(Msg, StartIndex, Count);
				Oracle.Update(PrivateKey, SB_GOLDILOCKS_SIGNATURE_LENGTH, SB_ED25519_RAW_KEY_LENGTH);

				OracleOut = Oracle.Finish();

				SBEdMath.__Global.SC448_BarrettDeserializeAndReduce(ref NonceScalar, OracleOut, OracleOut == null ? 0 : OracleOut.Length);

				// base point s.t.  R = k B
				SBEdMath.__Global.GE448_ScalarMultTwistedFixedBase(ref pub, NonceScalar, 448, SBEdMath.TElFixedBaseTable448.GetGoldilocksInstance());
				// The nonce point is doubled here and then untwisted, doubled and encoded into Hm,
				// the 56-byte R carried in the signature.
				SBEdMath.__Global.GE448_DoubleTwistedExtensible(ref pub);

				SBEdMath.__Global.GE448_UntwistAndDoubleAndSerialize(ref e, pub);
				Hm = null;
				SBUtils.__Global.SetLength(ref Hm, 14 * 4);
				SBEdMath.__Global.FE448_ToBytes(Hm, e);

				// K = HASH(pk || R || m)
				Oracle.Reset();
				// Challenge input is the public key copy at bytes 56–111, the encoded R and the
				// message, with no label. Goldilocks_Verify hashes the same sequence.
				Oracle.Update(PrivateKey, 56, 56);

				Oracle.Update(Hm);
				Oracle.Update(Msg, StartIndex, Count);

				OracleOut = Oracle.Finish();

				// s = r - k*sk
				SBEdMath.__Global.SC448_BarrettDeserializeAndReduce(ref ChallengeScalar, OracleOut, OracleOut == null ? 0 : OracleOut.Length);
				// Negating the challenge lets one multiply-accumulate combine the nonce with the
				// challenge times the secret scalar into NonceScalar.
				SBEdMath.__Global.SC448_BarrettNegate(ref ChallengeScalar, 14);

				SBEdMath.__Global.SC448_BarrettMulOrMac(ref NonceScalar, 14, ChallengeScalar, 14, ar, 14, 4294967295U /* $FFFFFFFF */);
				// The word returned by SC448_AddNrExtPacked is passed with NonceScalar to
				// SC448_BarrettReduce.
				s = SBEdMath.__Global.SC448_AddNrExtPacked(ref NonceScalar, NonceScalar, 14, NonceScalar, 0, 14, 4294967295U /* $FFFFFFFF */);
				SBEdMath.__Global.SC448_BarrettReduce(ref NonceScalar, 14, s);

				// Signature
				SBUtils.__Global.SBMove(Hm, 0, Signature, 0, 56);

				// Hm has already been copied into Signature bytes 0–55 before this line reuses it
				// as the buffer for the response scalar; reversing the order would lose R. The
				// scalar then fills bytes 56–111.
				SBEdMath.__Global.SC448_BarrettSerialize(ref Hm, NonceScalar, 56);

				SBUtils.__Global.SBMove(Hm, 0, Signature, 56, 56);
			}
			finally
			{
				object __temp30 = (object)Oracle;
				SBUtils.__Global.FreeAndNil(ref __temp30);
				Oracle = (SBHashFunction.TElHashFunction)__temp30;
			}

		}

		/// <summary>
		/// Checks a signature of at least 112 bytes against a 56-byte public key. Returns false
		/// when the key, R or the response scalar fails to decode; otherwise compares the
		/// recomputed point with R.
		/// </summary>
		public static bool Goldilocks_Verify(byte[] Msg, int StartIndex, int Count, byte[] PublicKey, byte[] Signature)
		{
			bool Result;
			SBHashFunction.TElHashFunction Oracle;
			SBEdMath.TSBFieldElement448 Pub = default(SBEdMath.TSBFieldElement448), AR = default(SBEdMath.TSBFieldElement448);
			uint[] SigScalar, es;
			byte[] HmCopy2, OracleOut;
			SBEdMath.TSBGroupElement448_TwistedExtensible ar = default(SBEdMath.TSBGroupElement448_TwistedExtensible);

			if ((PublicKey == null ? 0 : PublicKey.Length) != SB_GOLDILOCKS_PUBLIC_KEY_LENGTH)
			{
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadPublicKeyParamLength);
			}

			if ((Signature == null ? 0 : Signature.Length) < SB_GOLDILOCKS_SIGNATURE_LENGTH)
			{
				throw new SBBaseClasses.EElBasicCryptoError(SEDDSABadSignatureParamLength);
			}


			Result = false;

			Oracle = new SBHashFunction.TElHashFunction(28934, (SBCryptoProv.TElCustomCryptoProvider)null);
			try
			{
				// The public key must decode as a field element before anything else is done.
				if (!SBEdMath.__Global.FE448_FromBytes(ref Pub, PublicKey))
				{
					return Result;
				}

				SigScalar = null;
				es = null;
				SBUtils.__Global.SetLength(ref SigScalar, 14);
				SBUtils.__Global.SetLength(ref es, 14);

				HmCopy2 = null;
				SBUtils.__Global.SetLength(ref HmCopy2, 56);
				// The response scalar is bytes 56–111, and a zero return from
				// SC448_BarrettDeserialize rejects the signature.
				SBUtils.__Global.SBMove(Signature, 56, HmCopy2, 0, 56);
				if (SBEdMath.__Global.SC448_BarrettDeserialize(ref SigScalar, HmCopy2) == 0)
				{
					return Result;
				}

				// Same challenge sequence as Goldilocks_Sign: public key, encoded R, message.
				Oracle.Update((byte[])PublicKey);
				Oracle.Update(Signature, 0, 56);
				Oracle.Update(Msg, StartIndex, Count);

				OracleOut = Oracle.Finish();

				SBEdMath.__Global.SC448_BarrettDeserializeAndReduce(ref es, OracleOut, OracleOut == null ? 0 : OracleOut.Length);

				if (!SBEdMath.__Global.FE448_FromBytes(ref AR, Signature))
				{
					return Result;
				}

    
    
				// Turns the decoded key into a twisted point; a zero return means it could not.
				if (SBEdMath.__Global.GE448_DeserializeAndTwistApprox(ref ar, Pub) == 0)
				{
					return Result;
				}

				// One variable-time pass combines the challenge multiple of the key point with the
				// response multiple of the base point, each over 446 bits. The sum is untwisted,
				// doubled and encoded into Pub, which no longer holds the key.
				SBEdMath.__Global.GE448_LinearComboVarFixedVartime(ref ar, es, 446, SigScalar, 446, SBEdMath.TElFixedBaseTable448.GetGoldilocksInstance());
				SBEdMath.__Global.GE448_UntwistAndDoubleAndSerialize(ref Pub, ar);
				// FE448_Equal returns nonzero on a match, which becomes true here.
				Result = !(SBEdMath.__Global.FE448_Equal(AR, Pub) == 0);

			}
			finally
			{
				object __temp31 = (object)Oracle;
				SBUtils.__Global.FreeAndNil(ref __temp31);
				Oracle = (SBHashFunction.TElHashFunction)__temp31;
			}

			return Result;
		}
	}
}
