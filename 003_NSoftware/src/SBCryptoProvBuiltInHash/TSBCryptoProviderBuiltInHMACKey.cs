/*
 * Holds a MAC key as a raw byte array plus a separate nonce, and gives them to the crypto provider
 * framework through its key accessors, random generation, import/export, cloning and comparison.
 * Key bytes come in through Generate, ImportPublic or SetValue and go out through GetValue or
 * ExportPublic. The nonce is handled separately through SetIV/GetIV, and Clone and Equals also
 * cover it. The key material is treated as public data, so the secret import, export and clear
 * members do nothing. Two exception types for hash-function errors pass every constructor straight
 * to their base classes.
 */
namespace SBCryptoProvBuiltInHash
{
	using System;
	using SBCryptoProv;
	using SBCryptoProvBuiltIn;
	using SBRandom;
	using SBUtils;
	using SBTypes;
	using static SBUtils.__Global;
	using static SBRandom.__Global;

	/// <summary>
	/// Key object for MAC algorithms in the built-in provider; its whole state is the two byte
	/// arrays below plus what the base class keeps.
	/// </summary>
	public class TElBuiltInMACKey : TElBuiltInCryptoKey
	{
		/// <summary>
		/// Key bytes; their length in bytes times 8 is what GetBits reports, and null counts as
		/// length 0 everywhere in this class.
		/// </summary>
		protected internal byte[] FValue;

		/// <summary>
		/// Nonce exposed as the key's IV; Reset leaves it in place, so it outlives a cleared key
		/// value.
		/// </summary>
		protected internal byte[] FNonce;

		/// <summary>
		/// Reports the key as public and not secret, which is why the key bytes travel through
		/// ImportPublic/ExportPublic and why ClonePublic returns a full copy.
		/// </summary>
		protected internal override bool GetIsPublic()
		{
			bool Result = true;
			return Result;
		}

		protected internal override bool GetIsSecret()
		{
			bool Result = false;
			return Result;
		}

		protected internal override bool GetIsExportable()
		{
			bool Result = true;
			return Result;
		}

		protected internal override bool GetIsPersistent()
		{
			bool Result = false;
			return Result;
		}

		protected internal override bool GetIsValid()
		{
			bool Result = true;
			return Result;
		}

		/// <summary>
		/// No algorithm id of its own: it returns the constant 0, which Equals compares against the
		/// source key's Algorithm.
		/// </summary>
		protected internal override int GetAlgorithm()
		{
			int Result = 0;
			return Result;
		}

		protected internal override TElCustomCryptoKeyContainer GetKeyContainer()
		{
			TElCustomCryptoKeyContainer Result = null;
			return Result;
		}

		/// <summary>
		/// Modes do not apply to a MAC key: GetMode returns 0 and SetMode ignores the value.
		/// </summary>
		protected internal override int GetMode()
		{
			int Result = 0;
			return Result;
		}

		protected internal override void SetMode(int Value)
		{
		}

		/// <summary>
		/// Returns the field itself, not a copy, so a caller changing the returned array changes
		/// this key's nonce; GetValue below behaves the same way for the key bytes.
		/// </summary>
		protected internal override byte[] GetIV()
		{
			byte[] Result = FNonce;
			return Result;
		}

		protected internal override void SetIV(byte[] Value)
		{
			FNonce = CloneArray(Value);
		}

		protected internal override byte[] GetValue()
		{
			byte[] Result = FValue;
			return Result;
		}

		protected internal override void SetValue(byte[] Value)
		{
			FValue = CloneArray(Value);
		}

		/// <summary>
		/// Releases both arrays before the base teardown runs.
		/// </summary>
		public override void  Destroy()
		{
			ReleaseArray(ref FValue);
			ReleaseArray(ref FNonce);
			base.Destroy();
		}

		/// <summary>
		/// Empties the key bytes after the base reset; FNonce is not touched here.
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			SetLength(ref FValue, 0);
		}

		public override void Generate(int Bits, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			// Subtraction binds tighter than the shift, so this is ceil(Bits / 8): Bits = 128
			// gives 127 >> 3 = 15, plus 1 = 16 bytes; Bits = 129 gives 17 bytes; Bits = 0 gives -1
			// >> 3 = -1, plus 1 = 0.
			SetLength(ref FValue, (Bits - 1 >> 3) + 1);
			// Fills the whole buffer with random bytes; the length is passed as 0 when the array
			// is null.
			SBRndGenerate(FValue, 0, FValue != null ? FValue.Length : 0);
		}

		/// <summary>
		/// Counts whole bytes, so a key generated with 129 bits reports 17 &lt;&lt; 3 = 136 bits.
		/// </summary>
		protected internal override int GetBits()
		{
			return ((FValue == null) ? 0 : FValue.Length) << 3;
		}

        /// <summary>
        /// Takes Size bytes from Buffer at StartIndex as the new key value, replacing any previous
        /// value; Params is not used.
        /// </summary>
        public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
            SetLength(ref FValue, Size);
			SBMove(Buffer, StartIndex, FValue, 0, Size);
		}

        public override void ImportSecret(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{ }

        /// <summary>
        /// Two-call protocol: when Size is 0 or Buffer is null, only the required length is written
        /// to Size. Otherwise the key is copied only if it fits. With a 32-byte key, Size = 64
        /// copies 32 bytes and sets Size to 32, while Size = 16 throws error 88080.
        /// </summary>
        public override void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			if (Size != 0 && Buffer != null)
			{
				if (Size >= ((FValue != null) ? FValue.Length : 0))
				{
					Size = (FValue != null) ? FValue.Length : 0;
					SBMove(FValue, 0, Buffer, StartIndex, Size);
				}
				else
					throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
			}
			else
				Size = (FValue != null) ? FValue.Length : 0;
		}

        /// <summary>
        /// Nothing counts as secret here, so the secret export always reports zero bytes.
        /// </summary>
        public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			Size = 0;
		}

		/// <summary>
		/// Only a built-in provider can host the copy, so any other provider raises error 88084
		/// before a new key is made. The key bytes are set through the Value property and the nonce
		/// directly on the field.
		/// </summary>
		public override TElCustomCryptoKey Clone(TElCPParameters Params = null)
		{
			if (!(FCryptoProvider is TElBuiltInCryptoProvider))
				throw new EElBuiltInCryptoProviderError(88084, "Unsupported crypto provider");

			TElCustomCryptoKey Result = new TElBuiltInMACKey(FCryptoProvider);

            ((TElBuiltInMACKey)Result).Value = (byte[])CloneArray(FValue);
            ((TElBuiltInMACKey)Result).FNonce = (byte[])CloneArray(FNonce);

			return Result;
		}

		/// <summary>
		/// The whole key is public, so the public clone is the full Clone.
		/// </summary>
		public override TElCustomCryptoKey ClonePublic(TElCPParameters Params = null)
		{
			TElCustomCryptoKey Result = Clone(Params);
			return Result;
		}

		/// <summary>
		/// Clearing the public part clears the key bytes through Reset, keeping the nonce.
		/// </summary>
		public override void ClearPublic()
		{
			Reset();
		}

		public override void ClearSecret()
		{ }

		public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)
		{
			byte[] Result = base.GetKeyProp(PropID, Default);
			return Result;
		}

		public override void SetKeyProp(byte[] PropID, byte[] Value)
		{
			base.SetKeyProp(PropID, Value);
		}

		public override void ChangeAlgorithm(int Algorithm)
		{ }

		/// <summary>
		/// Keys match when the algorithm ids agree and both the key bytes and the nonce are
		/// byte-for-byte equal; PublicOnly and Params do not affect the result.
		/// </summary>
		public override bool Equals(TElCustomCryptoKey Source, bool PublicOnly, TElCPParameters Params = null)
		{
			bool Result = false;
			byte[] Tmp = null;
			try
			{
				// Different algorithms return false before any cast happens. Once they agree,
				// Source must be a TElBuiltInMACKey, or the cast below throws
				// InvalidCastException.
				if (Algorithm != Source.Algorithm)
					return Result;

				SetLength(ref Tmp, 0);

				Result = true;

				Tmp = ((TElBuiltInMACKey)Source).Value;
				// The lengths are compared first, so CompareMem runs only when both arrays have
				// the same count; a null array and an empty one both count as length 0.
				if (Result)
					Result = (FValue != null ? FValue.Length : 0) == (Tmp != null ? Tmp.Length : 0) &&
						CompareMem(FValue, 0, Tmp, 0, FValue != null ? FValue.Length : 0);

				Tmp = ((TElBuiltInMACKey)Source).FNonce;
				if (Result)
					Result = (FNonce != null ? FNonce.Length : 0) == (Tmp != null ? Tmp.Length : 0) &&
						CompareMem(FNonce, 0, Tmp, 0, FNonce != null ? FNonce.Length : 0);
			}
			finally
			{
				ReleaseArray(ref Tmp);
			}

			return Result;
		}

		/// <summary>
		/// Matching means a full comparison, done by Equals with PublicOnly set to false.
		/// </summary>
		public override bool Matches(TElCustomCryptoKey Source, TElCPParameters Params = null)
		{
			bool Result = Equals(Source, false, Params);
			return Result;
		}

		#region Custom crypto key virtual constructor support

		/// <summary>
		/// Factory singleton that lets code holding only the base metaclass create a
		/// TElBuiltInMACKey bound to a given provider.
		/// </summary>
		public class MetaClass : TElBuiltInCryptoKey.MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			protected MetaClass() : base() { }

			public override Type ActualType() { return typeof(TElBuiltInMACKey); }

			public override object @new(TElCustomCryptoProvider CryptoProvider) { return new TElBuiltInMACKey(CryptoProvider); }
		}

		/// <summary>
		/// Hands out the shared Instance, so virtual construction from an existing key creates
		/// another MAC key.
		/// </summary>
		public override TElCustomCryptoKey.MetaClass GetMetaClass() { return TElBuiltInMACKey.MetaClass.Instance; }

		#endregion Custom crypto key virtual constructor support

		public TElBuiltInMACKey(TElCustomCryptoProvider CryptoProvider) : base(CryptoProvider)
		{ }
	}

	/// <summary>
	/// Hash-function error derived from EElCryptoProviderError; each constructor forwards its code,
	/// supplementary code, message or format and parameters unchanged.
	/// </summary>
	public class EElHashFunctionError : EElCryptoProviderError
	{
		public EElHashFunctionError(string AMessage) : base(AMessage)
		{ }

		public EElHashFunctionError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{ }

		public EElHashFunctionError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }

		public EElHashFunctionError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }

		public EElHashFunctionError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }

		public EElHashFunctionError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }

		public EElHashFunctionError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }

		public EElHashFunctionError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

		public EElHashFunctionError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

		public EElHashFunctionError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

		public EElHashFunctionError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

		public EElHashFunctionError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }

		public EElHashFunctionError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }

		public EElHashFunctionError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }

		public EElHashFunctionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

		public EElHashFunctionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

		public EElHashFunctionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

		public EElHashFunctionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

		public EElHashFunctionError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
	}

	/// <summary>
	/// Narrower error for an unsupported hash function; because it derives from
	/// EElHashFunctionError, a handler catching that type also catches this one.
	/// </summary>
	public class EElHashFunctionUnsupportedError : EElHashFunctionError
	{
		public EElHashFunctionUnsupportedError(string AMessage) : base(AMessage)
		{ }

		public EElHashFunctionUnsupportedError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{ }

		public EElHashFunctionUnsupportedError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }

		public EElHashFunctionUnsupportedError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }

		public EElHashFunctionUnsupportedError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }

		public EElHashFunctionUnsupportedError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }

		public EElHashFunctionUnsupportedError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }

		public EElHashFunctionUnsupportedError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

		public EElHashFunctionUnsupportedError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

		public EElHashFunctionUnsupportedError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

		public EElHashFunctionUnsupportedError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }

		public EElHashFunctionUnsupportedError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }

		public EElHashFunctionUnsupportedError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }

		public EElHashFunctionUnsupportedError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }

		public EElHashFunctionUnsupportedError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

		public EElHashFunctionUnsupportedError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }

		public EElHashFunctionUnsupportedError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

		public EElHashFunctionUnsupportedError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }

		public EElHashFunctionUnsupportedError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
	}
}
