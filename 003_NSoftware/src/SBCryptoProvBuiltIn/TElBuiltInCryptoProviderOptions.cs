namespace SBCryptoProvBuiltIn
{
	using SBBlockCipher;
	using SBCryptoProv;
	using SBHashFunction;
	using SBPublicKeyCrypto;
	using SBASN1Tree;
	using SBConstants;
	using SBTypes;
	using SBUtils;
	using SBStrUtils;

	using System.Collections;

	using ListEnumerator = System.Collections.IEnumerator;

	public class TElBuiltInCryptoProviderOptions : SBCryptoProv.TElCustomCryptoProviderOptions
	{
		protected internal bool FUsePlatformKeyGeneration;
		protected internal bool FRollbackToBuiltInKeyGeneration;
		protected internal bool FUseTimingAttackProtection;
		protected internal bool FAutoVerifyCreatedSignatures;
		protected internal bool FAlignEncryptedDataToKeyLength;
		protected internal bool FUseShortenedDHKeys;
		protected internal TSBHardwareCryptoUsePolicy FHardwareCryptoUsePolicy;
		protected internal bool FSaveECPrivateKeyParameters;

		/// <summary>
		/// By default built-in key generation is used with fallback enabled, timing protection and
		/// signature self-check are on, and hardware use is left to the hcupAuto policy.
		/// </summary>
		protected internal override void Init()
		{
			base.Init();
			FUsePlatformKeyGeneration = false;
			FRollbackToBuiltInKeyGeneration = true;
			FUseTimingAttackProtection = true;
			FAutoVerifyCreatedSignatures = true;
			FAlignEncryptedDataToKeyLength = true;
			FUseShortenedDHKeys = false;
			FHardwareCryptoUsePolicy = TSBHardwareCryptoUsePolicy.hcupAuto;
			FSaveECPrivateKeyParameters = false;
		}

		/// <summary>
		/// The base fields are always copied. The built-in fields are copied only when the source
		/// is also a built-in options object, and are otherwise left unchanged.
		/// </summary>
		public override void Assign(SBCryptoProv.TElCustomCryptoProviderOptions Options)
		{
			base.Assign(Options);
			if (Options is TElBuiltInCryptoProviderOptions)
			{
				FUsePlatformKeyGeneration = (Options as TElBuiltInCryptoProviderOptions).FUsePlatformKeyGeneration;
				FUseTimingAttackProtection = (Options as TElBuiltInCryptoProviderOptions).FUseTimingAttackProtection;
				FRollbackToBuiltInKeyGeneration = (Options as TElBuiltInCryptoProviderOptions).FRollbackToBuiltInKeyGeneration;
				FAutoVerifyCreatedSignatures = (Options as TElBuiltInCryptoProviderOptions).FAutoVerifyCreatedSignatures;
				FAlignEncryptedDataToKeyLength = (Options as TElBuiltInCryptoProviderOptions).FAlignEncryptedDataToKeyLength;
				FUseShortenedDHKeys = (Options as TElBuiltInCryptoProviderOptions).FUseShortenedDHKeys;
				FHardwareCryptoUsePolicy = (Options as TElBuiltInCryptoProviderOptions).FHardwareCryptoUsePolicy;
				FSaveECPrivateKeyParameters = (Options as TElBuiltInCryptoProviderOptions).FSaveECPrivateKeyParameters;
			}
		}

		/// <summary>
		/// Specifies whether to use platform or built-in key generation code.
		/// </summary>
		public bool UsePlatformKeyGeneration
		{
			get { return FUsePlatformKeyGeneration; }
			set { FUsePlatformKeyGeneration = value; }
		}

		/// <summary>
		/// Specifies whether to try to use software key generation if platform Cryptographic Service Provider fails.
		/// </summary>
		public bool RollbackToBuiltInKeyGeneration
		{
			get { return FRollbackToBuiltInKeyGeneration; }
			set { FRollbackToBuiltInKeyGeneration = value; }
		}

		/// <summary>
		/// Specifies whether to use safe operations instead of direct math when performing cryptographic ops.
		/// </summary>
		public bool UseTimingAttackProtection
		{
			get { return FUseTimingAttackProtection; }
			set { FUseTimingAttackProtection = value; }
		}

		/// <summary>
		/// Specifies whether to verify created signatures immediately after creation as a protection against RSA-CRT attack.
		/// </summary>
		public bool AutoVerifyCreatedSignatures
		{
			get { return FAutoVerifyCreatedSignatures; }
			set { FAutoVerifyCreatedSignatures = value; }
		}

		/// <summary>
		/// Specifies whether to align encrypted data to key length.
		/// </summary>
		public bool AlignEncryptedDataToKeyLength
		{
			get { return FAlignEncryptedDataToKeyLength; }
			set { FAlignEncryptedDataToKeyLength = value; }
		}

		/// <summary>
		/// Specifies whether to use shortened DH keys according to RFC 2631.
		/// </summary>
		public bool UseShortenedDHKeys
		{
			get { return FUseShortenedDHKeys; }
			set { FUseShortenedDHKeys = value; }
		}

		/// <summary>
		/// Specifies how to use hardware cryptography.
		/// </summary>
		public TSBHardwareCryptoUsePolicy HardwareCryptoUsePolicy
		{
			get { return FHardwareCryptoUsePolicy; }
			set { FHardwareCryptoUsePolicy = value; }
		}

		/// <summary>
		/// This property indicates whether initial (as provided by user during key generation) EC PrivateKey parameters should be saved.
		/// </summary>
		public bool SaveECPrivateKeyParameters
		{
			get { return FSaveECPrivateKeyParameters; }
			set { FSaveECPrivateKeyParameters = value; }
		}

	}

}
