/*
 * Holds an RSA key for the built-in crypto provider as three component byte arrays (FM, FE, FD),
 * the encoded secret key blob, a derived public key blob and a set of padding settings that are
 * read and written as byte-array key properties. Key material arrives through Generate,
 * ImportPublic, ImportSecret or SetKeyProp. After a change to FM or FE, the code usually rebuilds
 * the public blob and reinitialises the anti-timing parameters from FM and FE. Calls into the RSA
 * unit use a two-pass pattern: a first call with zero lengths learns the sizes, the arrays are
 * resized, then a second call fills them. Reset clears all material and restores default settings,
 * and secret-key validity is cached until a property change or ClearSecret clears the cache.
 */
using System;
namespace SBCryptoProvBuiltInPKI
{
	using static SBCryptoProv.__Global;
	using sbconstants = SBConstants.__Global;
	using sbutils = SBUtils.__Global;
	using sbcpubapi = SBCryptoProvUtils.__Global;
	using sbrsa = SBRSA;
	using sbcryptoprov = SBCryptoProv;
	using sbcryptoprovbuiltin = SBCryptoProvBuiltIn;


	/// <summary>
	/// RSA key object for the built-in provider. Its validity, export and comparison results all
	/// come from the private fields below.
	/// </summary>
	internal class TElBuiltInRSACryptoKey : sbcryptoprovbuiltin.TElBuiltInCryptoKey
	{
		/// <summary>
		/// Key size is the bit count of FM. A null FM passes length 0.
		/// </summary>
		protected internal override int GetBits()
		{
			return SBUtils.__Global.BufferBitCount(FM, 0, (FM == null) ? 0 : FM.Length);
		}

		/// <summary>
		/// Encoded secret key as produced by Generate or given to ImportSecret. ExportSecret
		/// returns it unchanged, and GetIsValid checks it.
		/// </summary>
		private byte[] FKeyBlob;
		/// <summary>
		/// Encoding of FM and FE, rebuilt by RecalculatePublicKeyBlob in raw or standard form.
		/// </summary>
		private byte[] FPublicKeyBlob;
		/// <summary>
		/// FM, FE and FD are the RSA components exposed as the RSA_M, RSA_E and RSA_D key
		/// properties. FD stays empty for a public-only key.
		/// </summary>
		private byte[] FM;
		private byte[] FE;
		private byte[] FD;
		private string FPassphrase;
		private bool FPEMEncode;
		/// <summary>
		/// Label bytes for the STRLABEL property. They are cloned on every get and set, so callers
		/// never share the array.
		/// </summary>
		private byte[] FStrLabel;
		/// <summary>
		/// Salt size, hash, MGF and trailer settings get their defaults in Reset and travel through
		/// GetKeyProp and SetKeyProp.
		/// </summary>
		private int FSaltSize;
		private int FHashAlgorithm;
		private int FMGFAlgorithm;
		private int FTrailerField;
		private bool FSecretKey;
		private bool FPublicKey;
		private TSBBuiltInRSACryptoKeyFormat FKeyFormat;
		/// <summary>
		/// Selects raw rather than standard public key encoding. Reset does not clear it.
		/// </summary>
		private bool FRawPublicKey;
		/// <summary>
		/// When FKeyValidityIsCached is true, FCachedKeyValidity holds the last IsValidKey result
		/// for FKeyBlob.
		/// </summary>
		private bool FKeyValidityIsCached;
		private bool FCachedKeyValidity;
		/// <summary>
		/// Initialised from FM and FE. It must be refreshed whenever either of them changes.
		/// </summary>
		protected internal sbrsa.TElRSAAntiTimingParams FAntiTimingParams;

		/// <summary>
		/// Null-safe length, so an unset array counts as 0 bytes.
		/// </summary>
		private static int Length(byte[] Buffer)
		{
			return Buffer != null ? Buffer.Length : 0;
		}

		/// <summary>
		/// Two-pass encode. The first call's return value is ignored and serves only to set Size;
		/// the buffer is then sized and encoded for real, and a failed second pass throws. The
		/// final SetLength cuts the buffer to the bytes actually written.
		/// </summary>
		private void RecalculatePublicKeyBlob(bool RawPublicKey)
		{
			int Size;
			Size = 0;
			sbrsa.__Global.EncodePublicKey(FM, FE, (byte[])sbconstants.SB_OID_RSAENCRYPTION, ref FPublicKeyBlob, ref Size, false);
			sbutils.SetLength(ref FPublicKeyBlob, Size);
			if (!sbrsa.__Global.EncodePublicKey(FM, FE, (byte[])sbconstants.SB_OID_RSAENCRYPTION, ref FPublicKeyBlob, ref Size, RawPublicKey))
				throw new sbcryptoprov.EElCryptoKeyError(88094, "Primitive operation failed");
			sbutils.SetLength(ref FPublicKeyBlob, Size);
		}

		/// <summary>
		/// TrimParam normalises each component. FD is skipped when empty, so a public-only key
		/// keeps an empty FD.
		/// </summary>
		private void TrimParams()
		{
			FM = __Global.TrimParam(FM);
			FE = __Global.TrimParam(FE);
			if (Length(FD) > 0)
				FD = __Global.TrimParam(FD);
		}

		protected internal override bool GetIsPublic()
		{
			bool result;
			result = FPublicKey;
			return result;
		}

		protected internal override bool GetIsSecret()
		{
			bool result;
			result = FSecretKey;
			return result;
		}

		/// <summary>
		/// The key can always be exported and is never persisted, which matches GetKeyContainer
		/// returning null.
		/// </summary>
		protected internal override bool GetIsExportable()
		{
			bool result;
			result = true;
			return result;
		}

		protected internal override bool GetIsPersistent()
		{
			bool result;
			result = false;
			return result;
		}



		/// <summary>
		/// Only secret keys are checked, by running IsValidKey on FKeyBlob once and caching the
		/// answer. Public-only keys report true without any check.
		/// </summary>
		protected internal override bool GetIsValid()
		{
			bool result;
			if (FSecretKey)
			{
				if (FKeyValidityIsCached)
					result = FCachedKeyValidity;
				else
				{
					result = sbrsa.__Global.IsValidKey(FKeyBlob);
					FCachedKeyValidity = result;
					FKeyValidityIsCached = true;
				}

			}
			else
				result = true;
			return result;
		}

		protected internal override int GetAlgorithm()
		{
			int result;
			// Fixed algorithm code. Equals and Matches compare it first.
			result = 29697;
			return result;
		}

		protected internal override sbcryptoprov.TElCustomCryptoKeyContainer GetKeyContainer()
		{
			sbcryptoprov.TElCustomCryptoKeyContainer result;
			result = null;
			return result;
		}

		protected internal void InitAntiTimingParams()
		{
			// Must run after any change to FM or FE, or timing protection would use stale values.
			FAntiTimingParams.Init(FM, FE);
		}

		public TElBuiltInRSACryptoKey(sbcryptoprov.TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
			// Created before Reset because Reset calls FAntiTimingParams.Reset.
			FAntiTimingParams = new sbrsa.TElRSAAntiTimingParams();

			Reset();
			// Set here because Reset leaves FRawPublicKey alone, so a RAWKEY setting survives
			// later imports and generation.
			FRawPublicKey = false;
		}

		/// <summary>
		/// Releases every buffer, then frees the anti-timing object through an object variable,
		/// because FreeAndNil takes a ref object.
		/// </summary>
		public override void Destroy()
		{
			sbutils.ReleaseArray(ref FKeyBlob);
			sbutils.ReleaseArray(ref FPublicKeyBlob);
			sbutils.ReleaseArray(ref FM);
			sbutils.ReleaseArray(ref FE);
			sbutils.ReleaseArray(ref FD);
			sbutils.ReleaseArray(ref FStrLabel);
			object o1 = FAntiTimingParams;
			sbutils.FreeAndNil(ref o1);
			FAntiTimingParams = (SBRSA.TElRSAAntiTimingParams)o1;
			base.Destroy();
		}

		/// <summary>
		/// Returns the key to its empty state. The padding defaults below are what GetKeyProp
		/// reports until SetKeyProp changes them.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			FPublicKey = false;
			FSecretKey = false;
			sbutils.SetLength(ref FKeyBlob, 0);
			sbutils.SetLength(ref FPublicKeyBlob, 0);
			sbutils.SetLength(ref FM, 0);
			sbutils.SetLength(ref FE, 0);
			sbutils.SetLength(ref FD, 0);
			FPEMEncode = false;
			FHashAlgorithm = 28929;
			FStrLabel = sbutils.EmptyArray();
			FSaltSize = 20;
			FMGFAlgorithm = 513;
			FTrailerField = 1;
			FKeyFormat = TSBBuiltInRSACryptoKeyFormat.rsaPKCS1;
			FAntiTimingParams.Reset();
			FKeyValidityIsCached = false;
			FCachedKeyValidity = false;
		}

		/// <summary>
		/// Generates a fresh key pair of the given bit length, replacing any current material.
		/// </summary>
		public override void Generate(int Bits, sbcryptoprov.TElCPParameters Params = null, SBTypes.TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			// The limit applies only when a provider is set and its MaxPublicKeySize is positive.
			// For example, a limit of 4096 with Bits 8192 throws.
			if (FCryptoProvider != null && FCryptoProvider.Options.MaxPublicKeySize > 0 && Bits > FCryptoProvider.Options.MaxPublicKeySize)
				throw new sbcryptoprovbuiltin.EElBuiltInCryptoProviderError(88071, "Public key is too long");
			bool ExternalGenerate = false;
			// Platform generation is chosen when the provider is built-in and
			// UsePlatformKeyGeneration is set, and either the platform supports it or rollback is
			// disabled. With rollback disabled, external generation is attempted even when
			// unsupported, and its failure surfaces as the exception below.
			if (FCryptoProvider is sbcryptoprovbuiltin.TElBuiltInCryptoProvider)
				ExternalGenerate = ((FCryptoProvider as sbcryptoprovbuiltin.TElBuiltInCryptoProvider).Options as sbcryptoprovbuiltin.TElBuiltInCryptoProviderOptions).UsePlatformKeyGeneration &&
					(sbrsa.__Global.ExternalGenerationSupported() ||
					!((FCryptoProvider as sbcryptoprovbuiltin.TElBuiltInCryptoProvider).Options as sbcryptoprovbuiltin.TElBuiltInCryptoProviderOptions).RollbackToBuiltInKeyGeneration);
			// Reset runs after the generator choice and before any output, so old material never
			// mixes with new.
			Reset();
			int LM, LE, LD, LKeyBlob;
			LM = 0; LE = 0; LD = 0; LKeyBlob = 0;
			// First pass with all lengths at 0, used only to learn the required sizes.
			if (ExternalGenerate)
				sbrsa.__Global.ExternalGenerate(Bits, ref FM, ref LM, ref FE, ref LE, ref FD, ref LD, ref FKeyBlob, ref LKeyBlob, null, null);
			else
				sbrsa.__Global.Generate(Bits, ref FM, ref LM, ref FE, ref LE, ref FD, ref LD, ref FKeyBlob, ref LKeyBlob, null, null);
			sbutils.SetLength(ref FM, LM);
			sbutils.SetLength(ref FE, LE);
			sbutils.SetLength(ref FD, LD);
			sbutils.SetLength(ref FKeyBlob, LKeyBlob);
			// Second pass on the same path, into the buffers sized above.
			if (ExternalGenerate)
			{
				if (!sbrsa.__Global.ExternalGenerate(Bits, ref FM, ref LM, ref FE, ref LE, ref FD, ref LD, ref FKeyBlob, ref LKeyBlob, null, null))
					throw new sbcryptoprov.EElCryptoProviderError(88095, "Key generation failed");
			}
			else
			{
				if (!sbrsa.__Global.Generate(Bits, ref FM, ref LM, ref FE, ref LE, ref FD, ref LD, ref FKeyBlob, ref LKeyBlob, null, null))
					throw new sbcryptoprov.EElCryptoProviderError(88095, "Key generation failed");
			}

			// Shrinks each buffer to the length actually produced.
			sbutils.SetLength(ref FM, LM);
			sbutils.SetLength(ref FE, LE);
			sbutils.SetLength(ref FD, LD);
			sbutils.SetLength(ref FKeyBlob, LKeyBlob);
			// A generated key holds both halves, so both flags are set, the public blob is built
			// in standard form and timing params are initialised.
			TrimParams();
			FSecretKey = true;
			FPublicKey = true;
			RecalculatePublicKeyBlob(false);
			InitAntiTimingParams();
		}

		/// <summary>
		/// A true STD_FORMAT parameter forces standard decoding. Otherwise FRawPublicKey decides
		/// the format.
		/// </summary>
		public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, sbcryptoprov.TElCPParameters Params = null)
		{
			bool RawPublicKey;
			if (!sbcpubapi.GetBoolParameter(Params, (byte[])SB_KEYPROP_STD_FORMAT, false))
				RawPublicKey = FRawPublicKey;
			else
				RawPublicKey = false;
			int LM, LE;
			byte[] AddData = null;
			byte[] PublicKey = null;
			try
			{
				// Reset sits inside the try, so a decode failure leaves the key empty rather than
				// half-filled.
				Reset();
				LM = 0; LE = 0;
				// Works on a copy of just the StartIndex..Size slice.
				PublicKey = sbutils.CloneArray(Buffer, StartIndex, Size);
				sbrsa.__Global.DecodePublicKey(PublicKey, ref FM, ref LM, ref FE, ref LE, ref AddData, RawPublicKey);
				// Sizing pass. A zero length for either component means the input could not be
				// parsed.
				if (LM <= 0 || LE <= 0)
					throw new sbcryptoprov.EElCryptoKeyError(88070, "Invalid public key");
				sbutils.SetLength(ref FM, LM);
				sbutils.SetLength(ref FE, LE);
				if (sbrsa.__Global.DecodePublicKey(PublicKey, ref FM, ref LM, ref FE, ref LE, ref AddData, RawPublicKey))
				{
					FPublicKey = true;
					// Stores the input bytes as given rather than re-encoding them.
					sbutils.SetLength(ref FPublicKeyBlob, Size);
					sbutils.SBMove(PublicKey, 0, FPublicKeyBlob, 0, Length(FPublicKeyBlob));
					TrimParams();
					InitAntiTimingParams();
				}
				else
					throw new sbcryptoprov.EElCryptoKeyError(88070, "Invalid public key");

			}
			finally
			{
				// Temporary buffers are released on both success and exception.
				sbutils.ReleaseArray(ref AddData);
				sbutils.ReleaseArray(ref PublicKey);
			}
		}

		/// <summary>
		/// Params is not read. The input must decode to nonzero FM, FE and FD lengths.
		/// </summary>
		public override void ImportSecret(byte[] Buffer, int StartIndex, int Size, sbcryptoprov.TElCPParameters Params = null)
		{
			int LM, LE, LD;
			byte[] SecretKey = null;
			try
			{
				Reset();
				LM = 0; LE = 0; LD = 0;
				SecretKey = sbutils.CloneArray(Buffer, StartIndex, Size);
				sbrsa.__Global.DecodePrivateKey(SecretKey, ref FM, ref LM, ref FE, ref LE, ref FD, ref LD);
				if (LM <= 0 || LE <= 0 || LD <= 0)
					throw new sbcryptoprov.EElCryptoKeyError(88070, "Invalid secret key");
				sbutils.SetLength(ref FM, LM);
				sbutils.SetLength(ref FE, LE);
				sbutils.SetLength(ref FD, LD);
				// On success the key is both public and secret. The input is kept verbatim as
				// FKeyBlob, while the public blob is re-encoded in standard form.
				if (sbrsa.__Global.DecodePrivateKey(SecretKey, ref FM, ref LM, ref FE, ref LE, ref FD, ref LD))
				{
					FPublicKey = true;
					FSecretKey = true;
					sbutils.SetLength(ref FKeyBlob, Size);
					sbutils.SBMove(SecretKey, 0, FKeyBlob, 0, Length(FKeyBlob));
					TrimParams();
					RecalculatePublicKeyBlob(false);
					InitAntiTimingParams();
				}
				else
					throw new sbcryptoprov.EElCryptoKeyError(88070, "Invalid secret key");

			}
			finally
			{
				// The cloned input is released whether or not decoding succeeded.
				sbutils.ReleaseArray(ref SecretKey);
			}
		}

		/// <summary>
		/// Size 0 is a length query. The blob is re-encoded on every call, so the query and the
		/// copying call need the same Params to agree on length.
		/// </summary>
		public override void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, sbcryptoprov.TElCPParameters Params = null)
		{
			bool RawPublicKey;
			if (!sbcpubapi.GetBoolParameter(Params, (byte[])SB_KEYPROP_STD_FORMAT, false))
				RawPublicKey = FRawPublicKey;
			else
				RawPublicKey = false;
			RecalculatePublicKeyBlob(RawPublicKey);
			if (Size == 0)
				Size = Length(FPublicKeyBlob);
			else
			{
				// For example, a 270-byte blob with Size 300 copies 270 bytes and sets Size to
				// 270, while Size 200 throws.
				if (Size < Length(FPublicKeyBlob))
					throw new sbcryptoprov.EElCryptoKeyError(88080, "Buffer too small");
				Size = Length(FPublicKeyBlob);
				sbutils.SBMove(FPublicKeyBlob, 0, Buffer, StartIndex, Size);
			}

		}

		/// <summary>
		/// Same query-then-copy protocol as ExportPublic, applied to FKeyBlob exactly as stored.
		/// With no secret key, the query reports 0.
		/// </summary>
		public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, sbcryptoprov.TElCPParameters Params = null)
		{
			if (Size == 0)
				Size = Length(FKeyBlob);
			else
			{
				if (Size < Length(FKeyBlob))
					throw new sbcryptoprov.EElCryptoKeyError(88080, "Buffer too small");
				Size = Length(FKeyBlob);
				sbutils.SBMove(FKeyBlob, 0, Buffer, StartIndex, Size);
			}
		}

		/// <summary>
		/// Deep copy, including padding settings and the validity cache. The public blob is rebuilt
		/// in standard form rather than copied as stored.
		/// </summary>
		public override sbcryptoprov.TElCustomCryptoKey Clone(sbcryptoprov.TElCPParameters Params = null)
		{
			TElBuiltInRSACryptoKey TempKey = new TElBuiltInRSACryptoKey(FCryptoProvider);
			TempKey.FKeyBlob = sbutils.CloneArray(FKeyBlob);
			TempKey.FPublicKeyBlob = sbutils.CloneArray(FPublicKeyBlob);
			TempKey.FM = sbutils.CloneArray(FM);
			TempKey.FE = sbutils.CloneArray(FE);
			TempKey.FD = sbutils.CloneArray(FD);
			TempKey.FPassphrase = FPassphrase;
			TempKey.FPEMEncode = FPEMEncode;
			TempKey.FStrLabel = sbutils.CloneArray(FStrLabel);
			TempKey.FSaltSize = FSaltSize;
			TempKey.FHashAlgorithm = FHashAlgorithm;
			TempKey.FMGFAlgorithm = FMGFAlgorithm;
			TempKey.FTrailerField = FTrailerField;
			TempKey.FPublicKey = FPublicKey;
			TempKey.FSecretKey = FSecretKey;
			TempKey.FKeyFormat = FKeyFormat;
			TempKey.FRawPublicKey = FRawPublicKey;
			TempKey.RecalculatePublicKeyBlob(false);
			TempKey.InitAntiTimingParams();
			TempKey.FKeyValidityIsCached = FKeyValidityIsCached;
			TempKey.FCachedKeyValidity = FCachedKeyValidity;
			sbcryptoprov.TElCustomCryptoKey obj = (sbcryptoprov.TElCustomCryptoKey)(TempKey);
			return obj;
		}

		/// <summary>
		/// Copy without FKeyBlob and FD, marked non-secret. No validity cache is needed, since
		/// non-secret keys report valid.
		/// </summary>
		public override sbcryptoprov.TElCustomCryptoKey ClonePublic(sbcryptoprov.TElCPParameters Params = null)
		{
			sbcryptoprov.TElCustomCryptoKey result;
			TElBuiltInRSACryptoKey TempKey = new TElBuiltInRSACryptoKey(FCryptoProvider);
			TempKey.FPublicKeyBlob = sbutils.CloneArray(FPublicKeyBlob);
			TempKey.FM = sbutils.CloneArray(FM);
			TempKey.FE = sbutils.CloneArray(FE);
			TempKey.FD = sbutils.EmptyArray();
			TempKey.FPassphrase = FPassphrase;
			TempKey.FPEMEncode = FPEMEncode;
			TempKey.FStrLabel = sbutils.CloneArray(FStrLabel);
			TempKey.FSaltSize = FSaltSize;
			TempKey.FHashAlgorithm = FHashAlgorithm;
			TempKey.FMGFAlgorithm = FMGFAlgorithm;
			TempKey.FTrailerField = FTrailerField;
			TempKey.FPublicKey = FPublicKey;
			TempKey.FSecretKey = false;
			TempKey.FKeyFormat = FKeyFormat;
			TempKey.FRawPublicKey = FRawPublicKey;
			TempKey.RecalculatePublicKeyBlob(false);
			TempKey.InitAntiTimingParams();
			result = (sbcryptoprov.TElCustomCryptoKey)TempKey;
			return result;
		}

		/// <summary>
		/// Removing the public part removes everything, including any secret.
		/// </summary>
		public override void ClearPublic()
		{
			Reset();
		}

		/// <summary>
		/// Drops only secret material and keeps FM, FE and the public blob. The cache is cleared
		/// because validity depended on FKeyBlob.
		/// </summary>
		public override void ClearSecret()
		{
			sbutils.SetLength(ref FKeyBlob, 0);
			FD = sbutils.EmptyArray();
			FSecretKey = false;
			FKeyValidityIsCached = false;
			FCachedKeyValidity = false;
		}

		/// <summary>
		/// Maps known property IDs to current values. Label and components come back as clones.
		/// Unknown IDs go to the base class with Default.
		/// </summary>
		public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)
		{
			byte[] result;
			if (sbutils.CompareContent(PropID, SB_KEYPROP_KEYFORMAT))
			{
				switch (FKeyFormat)
				{
					case TSBBuiltInRSACryptoKeyFormat.rsaPKCS1:
						result = (byte[])__Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1;
						break;
					case TSBBuiltInRSACryptoKeyFormat.rsaOAEP:
						result = (byte[])__Global.SB_KEYPROP_RSA_KEYFORMAT_OAEP;
						break;
					case TSBBuiltInRSACryptoKeyFormat.rsaPSS:
						result = (byte[])__Global.SB_KEYPROP_RSA_KEYFORMAT_PSS;
						break;
					default:
						result = sbutils.EmptyArray();
						break;
				}
			}
			else
				if (sbutils.CompareContent(PropID, SB_KEYPROP_HASH_ALGORITHM))
				result = sbconstants.GetOIDByHashAlgorithm(FHashAlgorithm);
			else
				if (sbutils.CompareContent(PropID, SB_KEYPROP_MGF_ALGORITHM))
				result = sbconstants.GetOIDByAlgorithm(FMGFAlgorithm);
			else
				if (sbutils.CompareContent(PropID, SB_KEYPROP_TRAILER_FIELD))
				result = sbcpubapi.GetBufferFromInteger(FTrailerField);
			else
				if (sbutils.CompareContent(PropID, SB_KEYPROP_SALT_SIZE))
				result = sbcpubapi.GetBufferFromInteger(FSaltSize);
			else
				if (sbutils.CompareContent(PropID, SB_KEYPROP_STRLABEL))
				result = sbutils.CloneArray(FStrLabel);
			else
				if (sbutils.CompareContent(PropID, SB_KEYPROP_RSA_RAWKEY))
				result = sbcpubapi.GetBufferFromBool(FRawPublicKey);
			else
				if (sbutils.CompareContent(PropID, SB_KEYPROP_RSA_M))
				result = sbutils.CloneArray(FM);
			else
				if (sbutils.CompareContent(PropID, SB_KEYPROP_RSA_E))
				result = sbutils.CloneArray(FE);
			else
				if (sbutils.CompareContent(PropID, SB_KEYPROP_RSA_D))
				result = sbutils.CloneArray(FD);
			else
				result = base.GetKeyProp(PropID, Default);
			return result;
		}

		/// <summary>
		/// Every call clears the validity cache, even for properties unrelated to key material.
		/// </summary>
		public override void SetKeyProp(byte[] PropID, byte[] Value)
		{
			FKeyValidityIsCached = false;
			FCachedKeyValidity = false;
			if (sbutils.CompareContent(PropID, SB_KEYPROP_KEYFORMAT))
			{
				// An unrecognised format value falls back to PKCS1 instead of failing.
				if (sbutils.CompareContent(Value, __Global.SB_KEYPROP_RSA_KEYFORMAT_PKCS1))
					FKeyFormat = TSBBuiltInRSACryptoKeyFormat.rsaPKCS1;
				else
					if (sbutils.CompareContent(Value, __Global.SB_KEYPROP_RSA_KEYFORMAT_OAEP))
					FKeyFormat = TSBBuiltInRSACryptoKeyFormat.rsaOAEP;
				else
					if (sbutils.CompareContent(Value, __Global.SB_KEYPROP_RSA_KEYFORMAT_PSS))
					FKeyFormat = TSBBuiltInRSACryptoKeyFormat.rsaPSS;
				else
					FKeyFormat = TSBBuiltInRSACryptoKeyFormat.rsaPKCS1;
			}
			else
				if (sbutils.CompareContent(PropID, SB_KEYPROP_HASH_ALGORITHM))
				FHashAlgorithm = sbconstants.GetHashAlgorithmByOID(Value);
			else
				if (sbutils.CompareContent(PropID, SB_KEYPROP_MGF_ALGORITHM))
				FMGFAlgorithm = sbconstants.GetAlgorithmByOID(Value, false);
			else
				if (sbutils.CompareContent(PropID, SB_KEYPROP_TRAILER_FIELD))
				FTrailerField = sbcpubapi.GetIntegerPropFromBuffer(Value, 0);
			else
				if (sbutils.CompareContent(PropID, SB_KEYPROP_SALT_SIZE))
				FSaltSize = sbcpubapi.GetIntegerPropFromBuffer(Value, 0);
			else
				if (sbutils.CompareContent(PropID, SB_KEYPROP_STRLABEL))
				FStrLabel = sbutils.CloneArray(Value);
			else
				if (sbutils.CompareContent(PropID, SB_KEYPROP_RSA_RAWKEY))
				FRawPublicKey = sbcpubapi.GetBoolFromBuffer(Value, false);
			else
				if (sbutils.CompareContent(PropID, SB_KEYPROP_RSA_M))
			{
				// FPublicKey becomes true only once both FM and FE are non-empty. The blob is
				// rebuilt in the encoding FRawPublicKey currently selects.
				FM = sbutils.CloneArray(Value);
				FPublicKey = (Length(FM) > 0) && (Length(FE) > 0);
				RecalculatePublicKeyBlob(FRawPublicKey);
				InitAntiTimingParams();
			}
			else
					if (sbutils.CompareContent(PropID, SB_KEYPROP_RSA_E))
			{
				FE = sbutils.CloneArray(Value);
				FPublicKey = (Length(FM) > 0) && (Length(FE) > 0);
				RecalculatePublicKeyBlob(FRawPublicKey);
				InitAntiTimingParams();
			}
			else
						if (sbutils.CompareContent(PropID, SB_KEYPROP_RSA_D))
			{
				// Setting FD only updates the secret flag. FKeyBlob, which export and validity
				// use, is left as is.
				FD = sbutils.CloneArray(Value);
				FSecretKey = ((Length(FM) > 0) && (Length(FE) > 0) && (Length(FD) > 0));
			}
			else
				base.SetKeyProp(PropID, Value);
		}

		/// <summary>
		/// Algorithm, MGF and key format must match, then M, E and (unless PublicOnly) D are compared byte for byte.
		/// Each step runs only while the result is still true. Prop is reused for each component
		/// read from Source.
		/// </summary>
		public override bool Equals(sbcryptoprov.TElCustomCryptoKey Source, bool PublicOnly, sbcryptoprov.TElCPParameters Params = null)
		{
			bool result;
			byte[] Prop = default(byte[]);
			try
			{
				result = false;
				// Returns early on an algorithm mismatch, and the finally block still runs.
				if (Algorithm != Source.Algorithm)
					return result;
				result = true;
				result = result && sbutils.CompareContent(this.GetKeyProp((byte[])SB_KEYPROP_MGF_ALGORITHM), Source.GetKeyProp((byte[])SB_KEYPROP_MGF_ALGORITHM)) && sbutils.CompareContent(this.GetKeyProp((byte[])SB_KEYPROP_KEYFORMAT), Source.GetKeyProp((byte[])SB_KEYPROP_KEYFORMAT));
				Prop = Source.GetKeyProp((byte[])SB_KEYPROP_RSA_M);
				if (result)
					result = Length(FM) == Length(Prop);
				if (result)
					result = sbutils.CompareMem(FM, 0, Prop, 0, Length(FM));
				Prop = Source.GetKeyProp((byte[])SB_KEYPROP_RSA_E);
				if (result)
					result = Length(FE) == Length(Prop);
				if (result)
					result = sbutils.CompareMem(FE, 0, Prop, 0, Length(FE));
				// With PublicOnly set, FD is still fetched but the two checks below skip it.
				Prop = Source.GetKeyProp((byte[])SB_KEYPROP_RSA_D);
				if (result && !PublicOnly)
					result = Length(FD) == Length(Prop);
				if (result && !PublicOnly)
					result = sbutils.CompareMem(FD, 0, Prop, 0, Length(FD));
			}
			finally
			{
				sbutils.ReleaseArray(ref Prop);
			}

			return result;
		}

		/// <summary>
		/// Same checks as Equals with PublicOnly true. FD is never compared, so a secret key
		/// matches its public counterpart.
		/// </summary>
		public override bool Matches(sbcryptoprov.TElCustomCryptoKey Source, sbcryptoprov.TElCPParameters Params = null)
		{
			bool result;
			byte[] Prop = default(byte[]);
			try
			{
				result = false;
				if (Algorithm != Source.Algorithm)
					return result;
				result = true;
				result = result && sbutils.CompareContent(this.GetKeyProp((byte[])SB_KEYPROP_MGF_ALGORITHM), Source.GetKeyProp((byte[])SB_KEYPROP_MGF_ALGORITHM)) && sbutils.CompareContent(this.GetKeyProp((byte[])SB_KEYPROP_KEYFORMAT), Source.GetKeyProp((byte[])SB_KEYPROP_KEYFORMAT));
				Prop = Source.GetKeyProp((byte[])SB_KEYPROP_RSA_M);
				if (result)
					result = Length(FM) == Length(Prop);
				if (result)
					result = sbutils.CompareMem(FM, 0, Prop, 0, Length(FM));
				Prop = Source.GetKeyProp((byte[])SB_KEYPROP_RSA_E);
				if (result)
					result = Length(FE) == Length(Prop);
				if (result)
					result = sbutils.CompareMem(FE, 0, Prop, 0, Length(FE));

			}
			finally
			{
				sbutils.ReleaseArray(ref Prop);
			}

			return result;
		}

		public override sbcryptoprov.TElCustomCryptoKey.MetaClass GetMetaClass()
		{
			return TElBuiltInRSACryptoKey.MetaClass.Instance;
		}

		new public class MetaClass : sbcryptoprovbuiltin.TElBuiltInCryptoKey.MetaClass{
			new public static readonly MetaClass Instance = new MetaClass();
			protected MetaClass() { }
			public override Type ActualType() { return typeof(TElBuiltInRSACryptoKey); }
			public override object @new(sbcryptoprov.TElCustomCryptoProvider CryptoProvider) { return new TElBuiltInRSACryptoKey(CryptoProvider); }
		}
	}
}
