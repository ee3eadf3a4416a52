using System;
using SBConstants;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBCryptoProvUtils;
using SBRandom;
using SBSHA2;
using SBTypes;

namespace SBCryptoProvBuiltInSym
{
	/// <summary>
	/// Represents a generic symmetric key. 
	/// </summary>
	/// <remarks>
	/// TElBuiltInSymmetricCryptoKey class is a common ancestor to all classes representing a 
	/// single-structure symmetric cryptoraphic key. 
	/// </remarks>
	public class TElBuiltInSymmetricCryptoKey : TElBuiltInCryptoKey
	{
		/// <summary>
		/// Algorithm ID as an SB_ALGORITHM_* value. It is 0 when the key is built without one.
		/// </summary>
		internal int FAlgorithm;
		/// <summary>
		/// Exposed through the key property SB_KEYPROP_NO_LENGTH_CHECKS, and false unless that
		/// property is set.
		/// </summary>
		internal bool FNoLengthChecks;
		protected internal override int GetAlgorithm() { int result = 0; result = FAlgorithm; return result; }
		
		/// <summary>
		/// A symmetric key reports itself as both public and secret. As a result, the "public"
		/// export, import and clone paths carry the secret key value as well.
		/// </summary>
		protected internal override bool GetIsPublic() { bool result = false; result = true; return result; }
		
		protected internal override bool GetIsSecret() { bool result = false; result = true; return result; }
		
		protected internal override bool GetIsExportable() { bool result = false; result = true; return result; }
		
		/// <summary>
		/// The key is never persistent and never belongs to a container.
		/// </summary>
		protected internal override bool GetIsPersistent() { bool result = false; result = false; return result; }
		
		protected internal override bool GetIsValid() { bool result = false; result = true; return result; }
		
		protected internal override TElCustomCryptoKeyContainer GetKeyContainer() { TElCustomCryptoKeyContainer result = null; result = null; return result; }
		

		/// <summary>
		/// Constructs a new instance of TElBuiltInSymmetricCryptoKey.
		/// </summary>
		/// <param name="CryptoProvider">
		/// A pointer to the crypto provider that will manage this key.
		/// </param>
        public TElBuiltInSymmetricCryptoKey(TElCustomCryptoProvider CryptoProvider)
			: base(CryptoProvider)
		{
			FAlgorithm = 0;
			FNoLengthChecks = false;
		}

		/// <summary>
		/// Constructs a new instance of TElBuiltInSymmetricCryptoKey.
		/// </summary>
		/// <param name="CryptoProvider">
		/// A pointer to the crypto provider that will manage this key.
		/// </param>
		/// <param name="Algorithm">
		/// Algorithm for the new key. May be one of SB_ALGORITHM_* constants. 
		/// </param>
        public TElBuiltInSymmetricCryptoKey(TElCustomCryptoProvider CryptoProvider, int Algorithm)
			: base(CryptoProvider)
		{
			FAlgorithm = Algorithm;
			FNoLengthChecks = false;
		}

		/// <summary>
		/// Constructs a new instance of TElBuiltInSymmetricCryptoKey.
		/// </summary>
		/// <param name="CryptoProvider">
		/// A pointer to the crypto provider that will manage this key.
		/// </param>
		/// <param name="AlgOID">
		/// Algorithm of the new key.
		/// </param>
		/// <param name="AlgParams">
		/// Algorithm parameters for the new key.
		/// </param>
        public TElBuiltInSymmetricCryptoKey(TElCustomCryptoProvider CryptoProvider, byte[] AlgOID, byte[] AlgParams)
			: base(CryptoProvider)
		{
			int Mode = 0;
			byte[] IV = null;
			
			// The algorithm comes from the OID. The IV is taken from AlgParams only when
			// ExtractSymmetricCipherParams succeeds; otherwise the IV is left unset.
			FAlgorithm = SBConstants.__Global.GetAlgorithmByOID(AlgOID, false);
			FNoLengthChecks = false;
			if (SBCryptoProvUtils.__Global.ExtractSymmetricCipherParams(AlgOID, AlgParams, ref Mode, ref IV))
			{
				this.IV = IV;
			}
		}

		/// <summary>
		/// Generates a random key value.
		/// </summary>		
		/// <param name="Bits">
		/// Specifies the size of the key to be generated, in bits. Must be a multiple of 8.
		/// </param>
		/// <param name="Params">
		/// Additional parameters which may affect key generation.
		/// </param>
		/// <param name="ProgressFunc">
		/// Pointer to a progress function.
		/// </param>
		/// <param name="ProgressData">
		/// User-specified data passed to ProgressFunc unchanged.
		/// </param>
        public override void Generate(int Bits, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
		{
			byte[] key = null;
			
			// Bits must be a multiple of 8, otherwise error 88100 is raised. For example, Bits =
			// 128 gives 16 random bytes, and Bits = 0 gives an empty value.
			if ((Bits % 8 != 0))
				throw new EElSymmetricCryptoError(88100, "Invalid input block size");
			SBUtils.__Global.SetLength(ref key, (int)(Bits >> 3));
			SBRandom.__Global.SBRndGenerate(key, 0, Bits >> 3);
			Value = key;
		}

		/// <summary>
		/// Generates a random initialization vector.
		/// </summary>				
		/// <param name="Bits">
		/// Specifies the size of the initialization vector to be generated, in bits. 
		/// Must be a multiple of 8.
		/// </param>
		public virtual void GenerateIV(int Bits)
		{
			byte[] iv = null;
			// The same rule applies as in Generate. For example, Bits = 64 produces an 8-byte IV.
			if ((Bits % 8 != 0))
				throw new EElSymmetricCryptoError(88100, "Invalid input block size");
			SBUtils.__Global.SetLength(ref iv, (int)(Bits >> 3));
			SBRandom.__Global.SBRndGenerate(iv, 0, Bits >> 3);
			IV = iv;
		}	

		/// <summary> 
		/// Imports symmetric cryptographic key material from the specified buffer. 
		/// </summary>
		/// <param name="Buffer">
		/// Input memory buffer to import secret part from. 
		/// </param>
		/// <param name="StartIndex">
		/// Position in the Buffer where key material starts. 
		/// </param>
		/// <param name="Size">
		/// Size of the key material, in bytes.
		/// </param>
		/// <param name="Params">
		/// Additional parameters which may affect key import. 
		/// </param>
		/// <remarks>
		/// This method imports symmetric key (that is, both secret and public parts) from the memory 
		/// buffer pointed by Buffer, starting at position StartIndex. 
		/// </remarks>
		protected internal override int GetBits()
		{
			// The key size in bits is the byte length times 8. For example, a 16-byte value gives
			// 128, and a null value gives 0.
			return ((FValue == null) ? 0 : FValue.Length) << 3;
		}

		/// <summary>
		/// Reads what ExportPublic writes: algorithm (2 bytes), key length (2) and key, IV length
		/// (2) and IV, then a SHA-256 over all of it; a blob whose digest doesn't match is refused.
		/// </summary>
		public override void ImportPublic(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			// 38 is the smallest possible blob: three 2-byte big-endian fields plus a 32-byte
			// SHA-256 digest, with an empty key and an empty IV.
			if (Size < 38 || Buffer == null || StartIndex + Size > Buffer.Length)
				throw new EElSymmetricCryptoError(88082, "Invalid key blob");
			int Length = (Buffer[StartIndex + 2] << 8) | Buffer[StartIndex + 3];
			// The IV length field must end before the digest begins, which means 6 + Length must
			// be at most Size - 32.
			if (6 + Length > Size - 32)
				throw new EElSymmetricCryptoError(88082, "Invalid key blob");
			int IVLen = (Buffer[StartIndex + 4 + Length] << 8) | Buffer[StartIndex + 5 + Length];
			// The blob must be exactly 38 + Length + IVLen bytes, with no trailing data. For
			// example, a 16-byte key and an 8-byte IV require Size = 62.
			if (38 + Length + IVLen != Size)
				throw new EElSymmetricCryptoError(88082, "Invalid key blob");
			// The digest covers every byte before it, which is Size - 32 bytes.
			byte[] Hash = SBUtils.__Global.DigestToByteArray256(SBSHA2.__Global.HashSHA256(Buffer, StartIndex, (uint)(Size - 32)));
			if (!SBUtils.__Global.CompareMem(Hash, 0, Buffer, StartIndex + Size - 32, 32))
				throw new EElSymmetricCryptoError(88082, "Invalid key blob");
			// Fields are assigned only after every check has passed, so a rejected blob leaves the
			// algorithm, value and IV untouched.
			FAlgorithm = (Buffer[StartIndex] << 8) | Buffer[StartIndex + 1];
			this.Value = SBUtils.__Global.CloneArray(Buffer, StartIndex + 4, Length);
			this.IV = SBUtils.__Global.CloneArray(Buffer, StartIndex + 6 + Length, IVLen);
		}

        /// <summary>
        /// Import uses the same blob format as ImportPublic.
        /// </summary>
        public override void ImportSecret(byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null)
		{
			ImportPublic(Buffer, StartIndex, Size, Params);
		}

		/// <summary> 
		/// Exports symmetric cryptographic key material to the specified buffer. 
		/// </summary>
		/// <param name="Buffer">
		/// Memory buffer to export key value. 
		/// </param>
		/// <param name="StartIndex">
		/// Position in the Buffer where key material will be exported. 
		/// </param>
		/// <param name="Size">
		/// On entry, refers to the size of the memory buffer pointed by Buffer (Buffer.Length - StartIndex). 
		/// On exit, this parameter is set to the actual amount of data in bytes copied to the buffer. 
		/// If it is zero on entry, it is set to the buffer size needed to store the key material.
		/// </param>
		/// <param name="Params">
		/// Additional parameters which may affect key export. 
		/// </param>
		/// <remarks>
		/// This method exports symmetric key (that is, both secret and public parts) into the memory 
		/// buffer pointed by Buffer, starting at position StartIndex. 
		/// </remarks>
        public override void ExportPublic(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			int Length = 0;
			int IVLen = 0;
			byte[] Hash = null;
			
			
			try
			{
				Length = (Value == null) ? 0 : Value.Length;
				IVLen = (IV == null) ? 0 : IV.Length;
				// The required size is 6 header bytes plus the key, the IV and a 32-byte digest.
				// For example, a 16-byte key with no IV needs 54 bytes.
				int RequiredSize = 38 + Length + IVLen;
				if ((Size < RequiredSize))
				{
					// Passing Size == 0 is a size query. It returns the required size and writes
					// nothing. Any other undersized buffer fails with 88080.
					if ((Size == 0))
					{
						Size = RequiredSize;
						return;
					}
					throw new EElSymmetricCryptoError(88080, "Buffer too small");
				}
				// On return, Size is the exact blob length, even when the supplied buffer is
				// larger.
				Size = RequiredSize;
				// The algorithm and the lengths are written big-endian in 16 bits each. The key
				// and the IV must each be at most 65535 bytes for the blob to import again.
				Buffer[StartIndex + 0] = (byte)(FAlgorithm >> 8 & 255);
				Buffer[StartIndex + 1] = (byte)(FAlgorithm & 255);
				Buffer[StartIndex + 2] = (byte)(Length >> 8 & 255);
				Buffer[StartIndex + 3] = (byte)(Length & 255);
				SBUtils.__Global.SBMove(Value, 0, Buffer, StartIndex + 4, Length);
				Buffer[StartIndex + 4 + Length] = (byte)(IVLen >> 8 & 255);
				Buffer[StartIndex + 5 + Length] = (byte)(IVLen & 255);
				SBUtils.__Global.SBMove(FIV, 0, Buffer, StartIndex + 6 + Length, IVLen);
				// The digest is taken over the first Size - 32 bytes and stored in the last 32
				// bytes, which is the layout ImportPublic checks.
				Hash = SBUtils.__Global.DigestToByteArray256(SBSHA2.__Global.HashSHA256(Buffer, StartIndex, (uint)(Size - 32)));
				SBUtils.__Global.SBMove(Hash, 0, Buffer, StartIndex + 6 + Length + IVLen, 32);
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref Hash);
			}
		}

		/// <summary> 
		/// Exports symmetric cryptographic key material to the specified buffer. 
		/// </summary>
		/// <param name="Buffer">
		/// Memory buffer to export secret key part. 
		/// </param>
		/// <param name="StartIndex">
		/// Position in the Buffer where key material will be exported. 
		/// </param>
		/// <param name="Size">
		/// On entry, refers to the size of the memory buffer pointed by Buffer. 
		/// On exit, this parameter is set to the actual amount of data in bytes copied to the buffer. 
		/// If it is zero on entry, it is set to the buffer size needed to store the key material.
		/// </param>
		/// <param name="Params">
		/// Additional parameters which may affect key export. 
		/// </param>
		/// <remarks>
		/// This method exports symmetric key (that is, both secret and public parts) into the memory 
		/// buffer pointed by Buffer, starting at position StartIndex. 
		/// </remarks>
		public override void ExportSecret(ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null)
		{
			// Secret export produces the same blob as public export, because the key has no
			// separate public part.
			ExportPublic(ref Buffer, StartIndex, ref Size, Params);
		}

        /// <summary>
        /// Only the algorithm label changes. The value and the IV are kept as they are.
        /// </summary>
        public override void ChangeAlgorithm(int Algorithm)
		{
			FAlgorithm = Algorithm;
		}

		/// <summary>
		/// Overrides the TElCustomCryptoKey.Reset method.
		/// </summary>
        public override void Reset()
		{
			// The mode, IV and value are cleared after the base reset. FAlgorithm and
			// FNoLengthChecks keep their values.
			base.Reset();
			
			FMode = 0;
            SBUtils.__Global.SetLength(ref FIV, 0);
            SBUtils.__Global.SetLength(ref FValue, 0);
		}


		/// <summary>
		/// Overrides the TElCustomCryptoKey.Clone method.
		/// </summary>
        public override TElCustomCryptoKey Clone(TElCPParameters Params = null)
		{
			// Cloning is allowed only under the built-in provider; any other provider fails with
			// 88084. The clone receives the same algorithm, mode, IV and value through property
			// setters.
			if (!(FCryptoProvider is TElBuiltInCryptoProvider))
				throw new EElBuiltInCryptoProviderError(88084, "Unsupported crypto provider");


			TElCustomCryptoKey propClone0 = new TElBuiltInSymmetricCryptoKey(FCryptoProvider, FAlgorithm);
			(propClone0 as TElBuiltInSymmetricCryptoKey).Mode = FMode;
			(propClone0 as TElBuiltInSymmetricCryptoKey).IV = FIV;
			(propClone0 as TElBuiltInSymmetricCryptoKey).Value = FValue;
			return propClone0;
		}


		/// <summary>
		/// Overrides the TElCustomCryptoKey.ClonePublic method.
		/// </summary>
        public override TElCustomCryptoKey ClonePublic(TElCPParameters Params = null)
		{
			TElCustomCryptoKey result = null;
			// A public clone is a full clone, because "public" here includes the secret value.
			result = Clone(Params);
			return result;
		}

		/// <summary>
		/// Overrides the TElCustomCryptoKey.ClearPublic method.
		/// </summary>
		/// <remarks>
		/// This method does nothing for non-asymmetric keys.
		/// </remarks>
        public override void ClearPublic()
		{
		}

		/// <summary>
		/// Overrides the TElCustomCryptoKey.ClearSecret method.
		/// </summary>
		/// <remarks>
		/// This method does nothing for non-asymmetric keys.
		/// </remarks>
        public override void ClearSecret()
		{
		}

		/// <summary>
		/// Retrieves custom property value.
		/// </summary>
		/// <remarks>
		/// This method retrieves the custom property specified by PropID.
		/// </remarks>
		public override byte[] GetKeyProp(byte[] PropID, byte[] Default = null)
		{
			byte[] result = null;
			// The no-length-checks flag is answered here as a boolean buffer. Every other property
			// ID is deferred to the base class.
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_NO_LENGTH_CHECKS))
			{
				result = SBCryptoProvUtils.__Global.GetBufferFromBool(FNoLengthChecks);
			}
			else
				result = base.GetKeyProp(PropID, Default);
			return result;
		}


		/// <summary>
		/// Sets custom property value.
		/// </summary>
		/// <remarks>
		/// This method sets the custom property specified by PropID.
		/// </remarks>
        public override void SetKeyProp(byte[] PropID, byte[] Value)
		{
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_KEYPROP_NO_LENGTH_CHECKS))
			{
					// A value buffer that cannot be read as a boolean sets the flag to false.
					FNoLengthChecks = SBCryptoProvUtils.__Global.GetBoolFromBuffer(Value, false);
			}
			else
				base.SetKeyProp(PropID, Value);
		}

		/// <summary>
		/// Overrides the TElCustomCryptoKey.Equals method.
		/// </summary>
        public override bool Equals(TElCustomCryptoKey Source, bool PublicOnly, TElCPParameters Params = null)
		{
			// PublicOnly is ignored, so the secret value is always compared. Keys are equal only
			// if their algorithms, values and IVs match. A null array and an empty array both
			// count as length 0 and compare equal.
			bool result = false;
			byte[] SVal = null;
			
			SBUtils.__Global.SetLength(ref SVal, 0);
			if (Algorithm != Source.Algorithm)
			{
				return result;
			}

			result = true;
			SVal = (Source as TElBuiltInSymmetricCryptoKey).Value;
	        result = ((result) && ((((SVal == null) ? 0 : SVal.Length) == (((FValue == null) ? 0 : FValue.Length)))) && (SBUtils.__Global.CompareMem(FValue, 0, SVal, 0, (((FValue == null) ? 0 : FValue.Length))))) ;
			SVal = (Source as TElBuiltInSymmetricCryptoKey).IV;
			result = ((result) && ((((SVal == null) ? 0 : SVal.Length) == (((FIV == null) ? 0 : FIV.Length)))) && (SBUtils.__Global.CompareMem(FIV, 0, SVal, 0, (((FIV == null) ? 0 : FIV.Length))))) ;
			SBUtils.__Global.ReleaseArray(ref SVal);
			return result;
		}

		/// <summary>
		/// Overrides the TElCustomCryptoKey.Matches method.
		/// </summary>		
        public override bool Matches(TElCustomCryptoKey Source, TElCPParameters Params = null)
		{
			// The comparison is the same as in Equals: algorithm, then value bytes, then IV bytes.
			bool result = false;
			byte[] SVal = null;
			
			SBUtils.__Global.SetLength(ref SVal, 0);
			if (Algorithm != Source.Algorithm)
			{
				return result;
			}

			result = true;
			SVal = (Source as TElBuiltInSymmetricCryptoKey).Value;
			result = (result && ((((SVal == null) ? 0 : SVal.Length) == (((FValue == null) ? 0 : FValue.Length)))) && (SBUtils.__Global.CompareMem(FValue, 0, SVal, 0, (((FValue == null) ? 0 : FValue.Length))))) ;
			SVal = (Source as TElBuiltInSymmetricCryptoKey).IV;
			result = (result && ((((SVal == null) ? 0 : SVal.Length) == (((FIV == null) ? 0 : FIV.Length)))) && (SBUtils.__Global.CompareMem(FIV, 0, SVal, 0, (((FIV == null) ? 0 : FIV.Length))))) ;
			SBUtils.__Global.ReleaseArray(ref SVal);
			return result;
		}

		/// <summary>
		/// Returns the class metadata object for the given instance.
		/// </summary>
		public override TElCustomCryptoKey.MetaClass GetMetaClass()
		{
			return 
				TElBuiltInSymmetricCryptoKey.MetaClass.Instance;
		}
	
	
		/// <summary>
		/// Represent the class metadata object.
		/// </summary>
		public class MetaClass : TElBuiltInCryptoKey.MetaClass
		{
			/// <summary>
			/// This is the single metaclass instance, created once by the static constructor.
			/// </summary>
			public static readonly TElBuiltInSymmetricCryptoKey.MetaClass Instance;
			static MetaClass() 
			{
				Instance = new TElBuiltInSymmetricCryptoKey.MetaClass();
			}

			protected MetaClass() : base() 
			{
			}

			public override Type ActualType()
			{
				return typeof(TElBuiltInSymmetricCryptoKey);
			}

            public override object @new(TElCustomCryptoProvider CryptoProvider)
            {
                return new TElBuiltInSymmetricCryptoKey(CryptoProvider);
            }

			/// <summary>
			/// This overload and the next are extra factory entry points, not overrides. Each
			/// forwards to the matching constructor.
			/// </summary>
			public object @new(TElCustomCryptoProvider CryptoProvider, int Algorithm)
			{
				return new TElBuiltInSymmetricCryptoKey(CryptoProvider, Algorithm);
			}

			public object @new(TElCustomCryptoProvider CryptoProvider, byte[] AlgOID, byte[] AlgParams)
			{
				return new TElBuiltInSymmetricCryptoKey(CryptoProvider, AlgOID, AlgParams);
			}

		}
	}
}
