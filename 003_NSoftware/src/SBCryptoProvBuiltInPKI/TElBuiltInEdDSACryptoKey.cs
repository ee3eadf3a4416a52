/*
 * Holds an EdDSA key as two raw byte blobs, public and secret, and judges the curve only by their
 * length: 32 bytes is Ed25519 and 57 bytes is Ed448. Keys come in through Generate, ImportPublic,
 * ImportSecret or SetKeyProp. They go out through ExportPublic, ExportSecret, GetKeyProp, Clone
 * and ClonePublic. GetIsValid works out the key's validity once and keeps it in two cache fields.
 * Generate, the import, clear and Reset methods, and SetKeyProp all clear that cache so the next
 * check runs again.
 */
using System;

using SBTypes;
using SBUtils;

using SBEdDSA;

using SBCryptoProv;
using SBCryptoProvBuiltIn;

namespace SBCryptoProvBuiltInPKI 
{
	internal class TElBuiltInEdDSACryptoKey : TElBuiltInCryptoKey 
	{
		/// <summary>Ed25519 keys count as 256 bits, Ed448 keys as 456; no key gives 0.</summary>
		protected internal override int GetBits()
		{
			int len = FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0;
			return len == 32 ? 256 : (len == 57 ? 456 : 0);
		}

		/// <summary>
		/// Raw public key bytes, empty after Reset or ClearPublic; its length alone tells which
		/// curve the key belongs to.
		/// </summary>
		internal byte[] FPublicKeyBlob;

		/// <summary>
		/// Raw secret key bytes, stored exactly as generated, imported or set, with no length check
		/// at the time they are stored.
		/// </summary>
		internal byte[] FSecretKeyBlob;

		/// <summary>
		/// When true, GetIsValid also derives a public key from the secret and compares it with the
		/// stored one; it is set through SB_KEYPROP_EDDSA_STRICT_VALIDATION and copied by Clone.
		/// </summary>
		internal bool FStrictKeyValidation;

		/// <summary>
		/// True when FCachedKeyValidity holds a current GetIsValid result; every blob or property
		/// change sets it back to false.
		/// </summary>
		internal bool FKeyValidityIsCached;

		internal bool FCachedKeyValidity;

		protected internal override bool GetIsPublic() 
		{
			bool Result;
			// A public blob of any other length, including null or empty, makes the key not
			// public; a 32-byte blob makes it public.
			Result = ((FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0) == 32) || ((FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0) == 57);
			return Result;
		}

		protected internal override bool GetIsSecret() 
		{
			bool Result;
			Result = ((FSecretKeyBlob != null ? FSecretKeyBlob.Length : 0) == 32) || ((FSecretKeyBlob != null ? FSecretKeyBlob.Length : 0) == 57);
			return Result;
		}

		protected internal override bool GetIsExportable() 
		{
			bool Result;
			Result = true;
			return Result;
		}

		protected internal override bool GetIsPersistent() 
		{
			bool Result;
			Result = false;
			return Result;
		}

		protected internal override bool GetIsValid() 
		{
			bool Result;
			byte[] FPubKeyTest = null;
			if (FKeyValidityIsCached)
				Result = FCachedKeyValidity;
			else
			{
				// Starts at true, so a key with both blobs empty counts as valid. Each blob that
				// is present must be 32 or 57 bytes, and when both are present their lengths must
				// match, so a 32-byte secret with a 57-byte public key fails.
				Result = true;
				if (((FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0) > 0))
					Result = Result && (((FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0) == 32) || ((FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0) == 57));

				if (((FSecretKeyBlob != null ? FSecretKeyBlob.Length : 0) > 0))
				{
					Result = Result && (((FSecretKeyBlob != null ? FSecretKeyBlob.Length : 0) == 32) || ((FSecretKeyBlob != null ? FSecretKeyBlob.Length : 0) == 57));
					if (((FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0) > 0))
						Result = Result && ((FSecretKeyBlob != null ? FSecretKeyBlob.Length : 0) == (FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0));
				}

				// The strict check runs only when the length checks passed and both blobs are
				// present. It derives the public key from the secret and compares the bytes; for
				// example, 32-byte blobs go through the Ed25519 derivation.
				if ((Result) && (FStrictKeyValidation) && ((FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0) > 0) && ((FSecretKeyBlob != null ? FSecretKeyBlob.Length : 0) > 0))
				{
					if ((FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0) == 32)
					{
						SBUtils.__Global.SetLength(ref FPubKeyTest, 32);
						SBEdDSA.__Global.Ed25519_DerivePublicFromPrivateKey(FSecretKeyBlob, FPubKeyTest);
						Result = SBUtils.__Global.CompareMem(FPublicKeyBlob, FPubKeyTest);
					}
					else if ((FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0) == 57)
					{
						SBUtils.__Global.SetLength(ref FPubKeyTest, 57);
						SBEdDSA.__Global.Ed448_DerivePublicFromPrivateKey(FSecretKeyBlob, FPubKeyTest);
						Result = SBUtils.__Global.CompareMem(FPublicKeyBlob, FPubKeyTest);
					}
					else
						Result = false;
				}
				// A false result is cached too, so a failed check is not repeated until a change
				// clears the cache.
				FCachedKeyValidity = Result;
				FKeyValidityIsCached = true;
			}
			return Result;
		}

		protected internal override int GetAlgorithm() 
		{
			int Result;
			Result = 29707;
			return Result;
		}

		protected internal override TElCustomCryptoKeyContainer GetKeyContainer() 
		{
			TElCustomCryptoKeyContainer Result;
			Result = null;
			return Result;
		}

		/// <summary>
		/// Reset leaves both blobs empty and the cache cleared, so a new key is neither public nor
		/// secret and strict validation starts off.
		/// </summary>
		public TElBuiltInEdDSACryptoKey(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{
			FStrictKeyValidation = false;
			Reset();
		}

		public override void Destroy() 
		{
			// Both blobs are released before the base class finishes destruction.
			SBUtils.__Global.ReleaseArray(ref FPublicKeyBlob);
			SBUtils.__Global.ReleaseArray(ref FSecretKeyBlob);
			base.Destroy();
		}

		public override void Reset() 
		{
			// The base state is reset first, then both blobs are emptied and the cache is cleared.
			base.Reset();
			SBUtils.__Global.SetLength(ref FPublicKeyBlob, 0);
			SBUtils.__Global.SetLength(ref FSecretKeyBlob, 0);
			FKeyValidityIsCached = false;
			FCachedKeyValidity = false;
		}

		public override void Generate(int Bits, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null) 
		{
			int i;
			bool ExtGenSupported;
			// Each parameter goes through SetKeyProp by index, from 0 to Count-1, and the loop is
			// skipped when Count is 0. Any public or secret key set this way is then wiped by the
			// clearing that follows.
			if (Params != null)
			{
						int stop = (Params.Count) - 1;
				i = 0;
				if (i <= stop) {
					stop = stop + 1;
					do
					{
						SetKeyProp(Params.get_OIDs(i), Params[i]);
						i = i + 1;
					}	while (i != stop);
				}
			}
			// The blobs and cache are cleared before the curve is picked, so an unsupported Bits
			// value throws and leaves an empty key.
			SBUtils.__Global.SetLength(ref FPublicKeyBlob, 0);
			SBUtils.__Global.SetLength(ref FSecretKeyBlob, 0);
			FKeyValidityIsCached = false;
			FCachedKeyValidity = false;
			if (FCryptoProvider is TElBuiltInCryptoProvider)
				ExtGenSupported = ((FCryptoProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions).UsePlatformKeyGeneration && ((SBECDSA.__Global.ExternalGenerationSupported()) || (!((FCryptoProvider as TElBuiltInCryptoProvider).Options as TElBuiltInCryptoProviderOptions).RollbackToBuiltInKeyGeneration));
			else
				ExtGenSupported = false;
			// Bits uses the same numbers that GetBits reports: 256 fills 32-byte Ed25519 blobs,
			// 456 fills 57-byte Ed448 blobs, and any other value throws.
			if (Bits == 256)
			{
				SBUtils.__Global.SetLength(ref FPublicKeyBlob, 32);
				SBUtils.__Global.SetLength(ref FSecretKeyBlob, 32);
				SBEdDSA.__Global.Ed25519_GenerateKeys(FPublicKeyBlob, FSecretKeyBlob);
			}
			else if (Bits == 456)
			{
				SBUtils.__Global.SetLength(ref FPublicKeyBlob, 57);
				SBUtils.__Global.SetLength(ref FSecretKeyBlob, 57);
				SBEdDSA.__Global.Ed448_GenerateKeys(FPublicKeyBlob, FSecretKeyBlob);
			}
			else
				throw new EElBuiltInCryptoProviderError(88095, "Key generation failed");
		}

		public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null) 
		{
			FKeyValidityIsCached = false;
			FCachedKeyValidity = false;
			// The slice is copied as given, of any length; GetIsPublic and GetIsValid judge the
			// length later.
			FPublicKeyBlob = SBUtils.__Global.CloneArray(Buffer, StartIndex, Size);
		}

		public override void ImportSecret(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null) 
		{
			FKeyValidityIsCached = false;
			FCachedKeyValidity = false;
			FSecretKeyBlob = SBUtils.__Global.CloneArray(Buffer, StartIndex, Size);
		}

		public override void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null) 
		{
			// A Size of 0 is a size query: only the needed length is returned and nothing is
			// copied. Otherwise Size must be at least the blob length, for example 57 for Ed448,
			// and it comes back as the number of bytes copied.
			if (Size == 0)
				Size = (FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0);
			else
			{
				if (Size < (FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0))
					throw new EElCryptoKeyError(88080, "Buffer too small");
				Size = (FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0);
				SBUtils.__Global.SBMove(FPublicKeyBlob, 0, Buffer, StartIndex, Size);
			}
		}

		public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null) 
		{
			// Same query-then-copy rule as ExportPublic, applied to the secret blob.
			if (Size == 0)
				Size = (FSecretKeyBlob != null ? FSecretKeyBlob.Length : 0);
			else
			{
				if (Size < (FSecretKeyBlob != null ? FSecretKeyBlob.Length : 0))
					throw new EElCryptoKeyError(88080, "Buffer too small");
				Size = (FSecretKeyBlob != null ? FSecretKeyBlob.Length : 0);
				SBUtils.__Global.SBMove(FSecretKeyBlob, 0, Buffer, StartIndex, Size);
			}
		}

		public override TElCustomCryptoKey Clone(TElCPParameters Params = null) 
		{
			TElCustomCryptoKey Result;
			// The copy has the same blobs and strict setting, so the copied validity cache still
			// holds true for it.
			TElBuiltInEdDSACryptoKey Res = new  TElBuiltInEdDSACryptoKey(FCryptoProvider);
			Res.FStrictKeyValidation = FStrictKeyValidation;
			Res.FPublicKeyBlob = SBUtils.__Global.CloneArray(FPublicKeyBlob);
			Res.FSecretKeyBlob = SBUtils.__Global.CloneArray(FSecretKeyBlob);
			Res.FKeyValidityIsCached = FKeyValidityIsCached;
			Res.FCachedKeyValidity = FCachedKeyValidity;
			Result = Res;
			return Result;
		}

		public override TElCustomCryptoKey ClonePublic(TElCPParameters Params = null) 
		{
			TElCustomCryptoKey Result;
			// The whole key is cloned and then the copy's secret is cleared; clearing also drops
			// the validity cache the copy inherited.
			Result = Clone(Params);
			(Result as TElBuiltInEdDSACryptoKey).ClearSecret();
			return Result;
		}

		public override void ClearPublic() 
		{
			SBUtils.__Global.SetLength(ref FPublicKeyBlob, 0);
			FKeyValidityIsCached = false;
			FCachedKeyValidity = false;
		}

		public override void ClearSecret() 
		{
			SBUtils.__Global.SetLength(ref FSecretKeyBlob, 0);
			FKeyValidityIsCached = false;
			FCachedKeyValidity = false;
		}

		public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null) 
		{
			byte[] Result;
			// A non-empty Default comes back as a copy. For the public and secret key IDs, an
			// empty blob falls back to that default instead of an empty array. Unknown IDs go to
			// the base class.
			Result = ((Default != null ? Default.Length : 0) > 0) ? SBUtils.__Global.CloneArray(Default) : SBUtils.__Global.EmptyArray();
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EDDSA_STRICT_VALIDATION))
				Result = SBCryptoProvUtils.__Global.GetBufferFromBool(FStrictKeyValidation);
			else
			{
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY))
				{
					if (((FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0) > 0))
						Result = SBUtils.__Global.CloneArray(FPublicKeyBlob);
				}
				else
				{
					if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EDDSA_SECRET_KEY))
					{
						if (((FSecretKeyBlob != null ? FSecretKeyBlob.Length : 0) > 0))
							Result = SBUtils.__Global.CloneArray(FSecretKeyBlob);
					}
					else
						Result = base.GetKeyProp(PropID, Default);
				}

			}
			return Result;
		}

		public override void SetKeyProp(byte[] PropID, byte[] Value) 
		{
			// The cache is cleared for every ID, including IDs handed on to the base class.
			FKeyValidityIsCached = false;
			FCachedKeyValidity = false;
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EDDSA_STRICT_VALIDATION))
				FStrictKeyValidation = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
			else
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY))
				FPublicKeyBlob = SBUtils.__Global.CloneArray(Value);
			else
				if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_EDDSA_SECRET_KEY))
				FSecretKeyBlob = SBUtils.__Global.CloneArray(Value);
			else
				base.SetKeyProp(PropID, Value);
		}

		public override bool AsyncOperationFinished() 
		{
			bool Result;
			// No asynchronous operations are done here, so nothing is ever reported as finished.
			Result = false;
			return Result;
		}

		public override bool Equals(TElCustomCryptoKey Source, bool PublicOnly, TElCPParameters Params = null) 
		{
			bool Result;
			byte[] AnotherKey = null;
			try
			{
				Result = false;
				// The Source key's blobs are read through GetKeyProp by property ID, not through
				// its fields. Keys with different Algorithm values are never equal.
				if ((this).Algorithm != Source.Algorithm)
					return Result;
				AnotherKey = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY);
				Result = ((FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0) == (AnotherKey != null ? AnotherKey.Length : 0)) && (SBUtils.__Global.CompareMem(FPublicKeyBlob, 0, AnotherKey, 0, (FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0)));
				AnotherKey = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_SECRET_KEY);
				// Secret blobs are compared only when PublicOnly is false, so with PublicOnly a
				// public-only key equals a full key with the same public part.
				Result = Result && (PublicOnly || (((FSecretKeyBlob != null ? FSecretKeyBlob.Length : 0) == (AnotherKey != null ? AnotherKey.Length : 0)) && (SBUtils.__Global.CompareMem(FSecretKeyBlob, 0, AnotherKey, 0, (FSecretKeyBlob != null ? FSecretKeyBlob.Length : 0)))));
			}
			finally
			{
				// Runs on the early return too, so a fetched buffer is released on every path.
				SBUtils.__Global.ReleaseArray(ref AnotherKey);
			}
			return Result;
		}

		public override bool Matches(TElCustomCryptoKey Source, TElCPParameters Params = null) 
		{
			bool Result;
			byte[] AnotherKey = null;
			try
			{
				Result = false;
				if ((this).Algorithm != Source.Algorithm)
					return Result;
				AnotherKey = Source.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EDDSA_PUBLIC_KEY);
				// Only the public blobs are compared, so a public-only copy matches the full key
				// it came from; unlike Equals, the secret is never looked at.
				Result = ((FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0) == (AnotherKey != null ? AnotherKey.Length : 0)) && (SBUtils.__Global.CompareMem(FPublicKeyBlob, 0, AnotherKey, 0, (FPublicKeyBlob != null ? FPublicKeyBlob.Length : 0)));
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref AnotherKey);
			}
			return Result;
		}

		public new class MetaClass : TElBuiltInCryptoKey.MetaClass 
		{

			public static readonly MetaClass Instance = new MetaClass();

			protected MetaClass():base() 
			{
			}

			public override Type ActualType()
			{
				return typeof(TElBuiltInEdDSACryptoKey);
			}

			public override object @new(TElCustomCryptoProvider CryptoProvider)
			{
				return new TElBuiltInEdDSACryptoKey(CryptoProvider);
			}
		}

		public override TElCustomCryptoKey.MetaClass GetMetaClass() 
		{
			return TElBuiltInEdDSACryptoKey.MetaClass.Instance;
		}
	}
}
