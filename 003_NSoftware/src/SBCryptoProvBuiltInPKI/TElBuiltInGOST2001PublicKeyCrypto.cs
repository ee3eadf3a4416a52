/*
 * Implements GOST 34.10-2001 signing, verification and key transport for the built-in crypto
 * provider by feeding EC curve and key properties from the key material into the SBGOST341001 and
 * SBGOST2814789 primitives. Each operation follows the same Init, Update, Final sequence: Init
 * checks the key and clears the spool, Update appends input to FSpool or to a hash function, and
 * Final runs the primitive. Encryption and decryption wrap or unwrap a 32-byte content key under a
 * key-encryption key that DeriveKEK builds from the private key, the 64-byte ephemeral key and the
 * 8-byte UKM. Signatures are always 64 bytes, two 32-byte halves right-aligned with zero padding.
 */
using SBCryptoProv;
using SBUtils;
using SBCryptoProvUtils;
using SBGOST341001;
using SBStrUtils;
using SBCryptoProvBuiltInHash;
using SBRandom;
using SBGOST2814789;

namespace SBCryptoProvBuiltInPKI
{
	using TSBAlgorithm = System.Int32;

	/// <summary>
	/// Public-key engine for one algorithm id, 29706; the nested MetaClass lets the provider query
	/// support and create instances without naming this type directly.
	/// </summary>
	public class TElBuiltInGOST2001PublicKeyCrypto : TElBuiltInPublicKeyCrypto
	{

		/// <summary>
		/// Accumulates input between Update and Final calls. It holds the content key for encrypt
		/// and decrypt, and the hash value for sign and verify while FInputIsHash is true.
		/// </summary>
		private byte[] FSpool;

		/// <summary>
		/// Hash object created by SignInit or VerifyInit only when the input is raw data; SignFinal
		/// and VerifyFinal finish it and free it.
		/// </summary>
		private SBCryptoProvBuiltInHash.TElBuiltInHashFunction FHashFunction;

		/// <summary>
		/// Copy of the signature passed to VerifyInit, checked by VerifyFinal.
		/// </summary>
		private byte[] FSignature;

		/// <summary>
		/// Hash algorithm id used to hash raw input; Reset and every constructor set it to 28940.
		/// </summary>
		private int FHashAlgorithm;

		/// <summary>
		/// User keying material. DeriveKEK requires exactly 8 bytes, and EncryptFinal fills in 8
		/// random bytes when it is empty.
		/// </summary>
		private byte[] FUKM;

		/// <summary>
		/// Ephemeral public key consumed by DeriveKEK; it must be exactly 64 bytes, read as two
		/// 32-byte halves.
		/// </summary>
		private byte[] FEphemeralKey;

		/// <summary>
		/// 4-byte value produced by the key wrap in EncryptFinal. DecryptFinal requires it and
		/// passes it to the unwrap.
		/// </summary>
		private byte[] FCEKMAC;

        /// <summary>
        /// Both capability getters return a constant true, so the provider offers this engine for
        /// encryption and for signing alike.
        /// </summary>
        protected internal override bool GetSupportsEncryption()
        {
            bool result = true;
            return result;
        }

        protected internal override bool GetSupportsSigning()
        {
            bool result = true;
            return result;
        }

        /// <summary>
        /// Rejects the key only when both tests fail: material whose Algorithm is 29706, or
        /// material of type TElBuiltInGOST34102001CryptoKey, is accepted. Later methods read EC
        /// properties from it with GetKeyProp.
        /// </summary>
        protected internal override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material)
        {
            if ((Material.Algorithm != 29706) && !((object)Material is TElBuiltInGOST34102001CryptoKey))
            {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
            }
            FKeyMaterial = Material;
        }

        /// <summary>
        /// These static forms pass the singleton MetaClass.Instance to the MetaClass-taking
        /// overloads further down, which hold the actual answers.
        /// </summary>
        protected internal static bool IsAlgorithmSupported(TSBAlgorithm Alg)
        {
            return IsAlgorithmSupported(TElBuiltInGOST2001PublicKeyCrypto.MetaClass.Instance, Alg);
        }

        protected internal static bool IsAlgorithmSupported(byte[] OID)
        {
            return IsAlgorithmSupported(TElBuiltInGOST2001PublicKeyCrypto.MetaClass.Instance, OID);
        }

        protected internal static string GetName()
        {
            return GetName(TElBuiltInGOST2001PublicKeyCrypto.MetaClass.Instance);
        }

        protected internal static string GetDescription()
        {
            return GetDescription(TElBuiltInGOST2001PublicKeyCrypto.MetaClass.Instance);
        }

		/// <summary>
		/// Passes straight to the base class; the Final methods send their results through here.
		/// </summary>
		protected internal override void WriteToOutput(byte[] Buffer, int Index, int Size)
		{
			base.WriteToOutput(Buffer, Index, Size);
		}

		/// <summary>
		/// After a reset, input is treated as an already computed hash (FInputIsHash is true), and
		/// the hash algorithm for raw input goes back to 28940.
		/// </summary>
		protected internal override void Reset()
		{
			base.Reset();
			FInputIsHash = true;
			FHashAlgorithm = 28940;
		}

		/// <summary>
		/// Builds the key-encryption key used by both EncryptFinal and DecryptFinal. It runs
		/// SBGOST341001 DeriveKey over the UKM, the private key and the ephemeral key, appends the
		/// derived bytes to the returned parameter bytes, and hashes the result with algorithm
		/// 28940 under the key's digest parameter set. The hash output is returned.
		/// </summary>
		protected internal byte[] DeriveKEK()
		{
			SBCryptoProvBuiltInHash.TElBuiltInHashFunction Hash = default(SBCryptoProvBuiltInHash.TElBuiltInHashFunction);
            int KeySize = 0;
            int ParamsSize = 0;
            byte[] Param = null;
            byte[] ParamA = null;
            byte[] ParamB = null;
            byte[] Prime = null;
            byte[] Order = null;
            byte[] BaseX = null;
            byte[] BaseY = null;
            byte[] PrivK = null;
            byte[] Vchr = null;
            int Bits = 0;
            byte[] FKEK = null;
            byte[] PubX1 = null;
            byte[] PubX2 = null;
            byte[] Result = null;

            // The length checks run before any key property is read. A UKM that is not 8 bytes, or
            // an ephemeral key that is not 64 bytes (null counts as 0), throws.
            int TempVar = FUKM != null ? ((System.Array)FUKM).Length : 0;
            bool TempVar2 = TempVar != 8;
            if (!TempVar2)
            {
                byte[] TempVar3 = FEphemeralKey;
                TempVar2 = (TempVar3 != null ? ((System.Array)TempVar3).Length : 0) != 64;
            }
            if (TempVar2)
            {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88077, "Invalid property value");
            }

            try
            {
                // The 64-byte ephemeral key is split into two 32-byte values. Bytes 0..31 go to
                // PubX1 and bytes 32..63 go to PubX2, and each has its byte order switched before
                // DeriveKey sees it.
                SBUtils.__Global.SetLength(ref PubX1, 32);
                SBUtils.__Global.SetLength(ref PubX2, 32);

                SBUtils.__Global.SBMove(FEphemeralKey, 0, PubX1, 0, PubX1.Length);
                SBUtils.__Global.SBMove(FEphemeralKey, PubX1.Length, PubX2, 0, PubX2.Length);
                PubX1 = SBUtils.__Global.ChangeByteOrder(PubX1);
                PubX2 = SBUtils.__Global.ChangeByteOrder(PubX2);
                Vchr = SBUtils.__Global.ChangeByteOrder(FUKM);

                // Every curve parameter plus the private scalar D come from the key material, so
                // the key must hold secret EC properties; EncryptInit and DecryptInit enforce
                // IsSecret.
                Order = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_N);
                Prime = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_P);
                PrivK = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D);
                ParamA = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_A);
                ParamB = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_B);
                BaseX = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_X);
                BaseY = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Y);
                Bits = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT), 0);
                // Both output buffers start at the curve order's length. DeriveKey receives the
                // sizes by ref and reports back the lengths it actually wrote.
                KeySize = Order != null ? ((System.Array)Order).Length : 0;
                ParamsSize = Order != null ? ((System.Array)Order).Length : 0;
                SBUtils.__Global.SetLength(ref FKEK, KeySize);
                SBUtils.__Global.SetLength(ref Param, ParamsSize);
                // A false return from DeriveKey throws, and no partial KEK is returned.
                if (!SBGOST341001.__Global.DeriveKey(Vchr, PrivK, PubX1, PubX2, ParamA, ParamB, BaseX, BaseY, Order, Prime, Bits, ref FKEK, ref KeySize, ref Param, ref ParamsSize))
                {
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("KEK derivation failed");
                }
                // Trims both buffers to the sizes DeriveKey reported, so any unused tail bytes are
                // left out of the hash.
                SBUtils.__Global.SetLength(ref FKEK, KeySize);
                SBUtils.__Global.SetLength(ref Param, ParamsSize);

                // Param is grown to hold its own bytes followed by the derived key. For example,
                // with ParamsSize 32 and KeySize 32, Param becomes 64 bytes: the parameter bytes
                // sit at 0..31 and FKEK at 32..63. The byte order of the whole block is then
                // switched.
                SBUtils.__Global.SetLength(ref Param, KeySize + ParamsSize);
                SBUtils.__Global.SBMove(FKEK, 0, Param, ParamsSize, KeySize);
                Param = SBUtils.__Global.ChangeByteOrder(Param);

                // The hash is always algorithm 28940, whatever HashAlgorithm is set to. It takes
                // its parameter set from the key's GOST R 34.10 digest parameter set property.
                Hash = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(28940, FHardwareCryptoUsePolicy, null, null);
                try
                {
                    Hash.SetHashFunctionProp(SBCryptoProv.__Global.SB_CTXPROP_GOSTR3411_1994_PARAMSET, FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET));
                    Hash.Update(Param, 0, Param != null ? ((System.Array)Param).Length : 0);
                    Result = Hash.Finish();
                }
                finally
                {
                    object TempObj = Hash;
                    SBUtils.__Global.FreeAndNil(ref TempObj);
                    Hash = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction)TempObj;
                }
                return Result;
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref ParamA);
                SBUtils.__Global.ReleaseArray(ref ParamB);
                SBUtils.__Global.ReleaseArray(ref Prime);
                SBUtils.__Global.ReleaseArray(ref Order);
                SBUtils.__Global.ReleaseArray(ref BaseX);
                SBUtils.__Global.ReleaseArray(ref BaseY);
                SBUtils.__Global.ReleaseArray(ref PrivK);
                SBUtils.__Global.ReleaseArray(ref Result);
                SBUtils.__Global.ReleaseArray(ref Vchr);
                SBUtils.__Global.ReleaseArray(ref PubX1);
                SBUtils.__Global.ReleaseArray(ref PubX2);
                SBUtils.__Global.ReleaseArray(ref FKEK);
                SBUtils.__Global.ReleaseArray(ref Param);
            }
        }

        /// <summary>
        /// The setters store copies via CloneArray, so a caller changing its array later does not
        /// affect the stored value.
        /// </summary>
        protected internal void SetUKM(byte[] V)
        {
            FUKM = SBUtils.__Global.CloneArray(V);
        }

        protected internal void SetCEKMAC(byte[] V)
        {
            FCEKMAC = SBUtils.__Global.CloneArray(V);
        }

        protected internal void SetEphemeralKey(byte[] V)
        {
            FEphemeralKey = SBUtils.__Global.CloneArray(V);
        }

        /// <summary>
        /// HashAlgorithm matters only when input is raw data, because SignInit and VerifyInit pass
        /// it to the new hash function.
        /// </summary>
        public int HashAlgorithm { get => FHashAlgorithm; set => FHashAlgorithm = value; }

        public byte[] UKM { get => FUKM; set => SetUKM(value); }

        public byte[] CEKMAC { get => FCEKMAC; set => SetCEKMAC(value); }

        public byte[] EphemeralKey { get => FEphemeralKey; set => SetEphemeralKey(value); }

        /// <summary>
        /// IsAlgorithmSupported(byte[]) returns false for every OID, so this constructor throws for
        /// any OID it is given.
        /// </summary>
        public TElBuiltInGOST2001PublicKeyCrypto(byte[] OID) : base()
        {
            if (!IsAlgorithmSupported(OID))
            {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(OID));
            }
            FHashAlgorithm = 28940;
        }

        /// <summary>
        /// Accepts only algorithm id 29706; any other id throws with the id in the message.
        /// </summary>
        public TElBuiltInGOST2001PublicKeyCrypto(TSBAlgorithm Alg) : base()
        {
            if (!IsAlgorithmSupported(Alg))
            {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88081, "Unsupported algorithm ({0})", Alg);
            }
            FHashAlgorithm = 28940;
        }

        /// <summary>
        /// The parameterless constructor chains to the algorithm-id constructor with 29706, so it
        /// passes the support check.
        /// </summary>
        public TElBuiltInGOST2001PublicKeyCrypto() : this(29706)
        {
        }

        /// <summary>
        /// Releases the spool and signature buffers and frees any hash function still left over
        /// from a sign or verify that never reached Final, then runs the base cleanup.
        /// </summary>
        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FSpool);
            SBUtils.__Global.ReleaseArray(ref FSignature);
            if (FHashFunction != null)
            {
                object TempObj = FHashFunction;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                FHashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction)TempObj;
            }
            base.Destroy();
        }

        /// <summary>
        /// Encryption needs the secret key because DeriveKEK reads the private scalar D. Both a
        /// null key and a key that is not secret throw the same error.
        /// </summary>
        public override void EncryptInit()
        {
            if (FKeyMaterial == null)
            {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
            }
            if (!FKeyMaterial.IsSecret)
            {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
            }
            // Clears input left from any earlier operation, so EncryptFinal sees only this
            // operation's content key.
            SBUtils.__Global.SetLength(ref FSpool, 0);
        }

        /// <summary>
        /// Appends Size bytes from Buffer at Index to the end of FSpool. Input may arrive in any
        /// number of pieces, but their total must reach exactly 32 bytes by EncryptFinal.
        /// </summary>
        public override void EncryptUpdate(byte[] Buffer, int Index, int Size)
        {
            int FSpoolOldLength = FSpool != null ? ((System.Array)FSpool).Length : 0;
            SBUtils.__Global.SetLength(ref FSpool, FSpoolOldLength + Size);
            SBUtils.__Global.SBMove(Buffer, Index, FSpool, FSpoolOldLength, Size);
        }

        /// <summary>
        /// Wraps the spooled 32-byte content key under the derived KEK with the CryptoPro key wrap.
        /// It writes the 32-byte wrapped key to the output and stores the 4-byte value it returns
        /// in FCEKMAC.
        /// </summary>
        public override void EncryptFinal()
        {
            byte[] KEK = null;
            byte[] FTempOut = null;
            byte[] FTempParam = null;

            int ContentSize = FSpool != null ? ((System.Array)FSpool).Length : 0;
            // Any spool length other than 32, including an empty spool, throws before the KEK is
            // derived.
            if (ContentSize != 32)
            {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88077, "Invalid property value");
            }

            try
            {
                int TempVar = FUKM != null ? ((System.Array)FUKM).Length : 0;
                // Only an empty UKM is replaced. The 8 generated bytes stay in FUKM and are
                // readable through UKM afterwards, and DeriveKEK's 8-byte check then passes. A UKM
                // of a different non-zero length is left in place and fails inside DeriveKEK.
                if (TempVar == 0)
                {
                    // 8 random bytes should be enough
                    SBUtils.__Global.SetLength(ref FUKM, 8);
                    SBRandom.__Global.SBRndGenerate(ref FUKM, 8);
                }
                KEK = DeriveKEK();
                // Output sizes are preset to 32 and 4, and KeyWrapCryptoPro reports back the
                // lengths it actually wrote through the ref parameters.
                int OutSize = 32;
                int ParamsSize = 4;
                SBUtils.__Global.SetLength(ref FTempOut, OutSize);
                SBUtils.__Global.SetLength(ref FTempParam, ParamsSize);
                if (!SBGOST2814789.__Global.KeyWrapCryptoPro(FUKM, FSpool, KEK, ref FTempOut, ref OutSize, ref FTempParam, ref ParamsSize))
                {
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Encryption failed");
                }
                // The stored CEKMAC is a copy of the whole 4-byte buffer allocated above, not
                // trimmed to the ParamsSize that came back.
                FCEKMAC = SBUtils.__Global.CloneArray(FTempParam);
                // Only OutSize bytes of the wrapped key are written.
                WriteToOutput(FTempOut, 0, OutSize);
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref KEK);
                SBUtils.__Global.ReleaseArray(ref FTempOut);
                SBUtils.__Global.ReleaseArray(ref FTempParam);
            }
        }

        /// <summary>
        /// Decryption also derives the KEK from the private key, so it has the same secret-key
        /// precondition as EncryptInit.
        /// </summary>
        public override void DecryptInit()
        {
            if (FKeyMaterial == null)
            {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
            }
            if (!FKeyMaterial.IsSecret)
            {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
            }
            SBUtils.__Global.SetLength(ref FSpool, 0);
        }

        /// <summary>
        /// Collects the wrapped key; DecryptFinal requires exactly 32 bytes in total.
        /// </summary>
        public override void DecryptUpdate(byte[] Buffer, int Index, int Size)
        {
            int FSpoolOldLength = FSpool != null ? ((System.Array)FSpool).Length : 0;
            SBUtils.__Global.SetLength(ref FSpool, FSpoolOldLength + Size);
            SBUtils.__Global.SBMove(Buffer, Index, FSpool, FSpoolOldLength, Size);
        }

        /// <summary>
        /// Reverses EncryptFinal. It derives the same KEK from the UKM and ephemeral key, then
        /// unwraps the 32 spooled bytes, with FCEKMAC passed as an input to the unwrap.
        /// </summary>
        public override void DecryptFinal()
        {
            byte[] KEK = null;
            byte[] FTempOut = null;

            // The CEKMAC must be exactly 4 bytes and the spool exactly 32 bytes; otherwise the
            // method throws before the KEK is derived. The UKM and ephemeral key are checked
            // afterwards, inside DeriveKEK.
            int TempVar = FCEKMAC != null ? ((System.Array)FCEKMAC).Length : 0;
            bool TempVar2 = TempVar != 4;
            if (!TempVar2)
            {
                int TempVar3 = FSpool != null ? ((System.Array)FSpool).Length : 0;
                TempVar2 = TempVar3 != 32;
            }
            if (TempVar2)
            {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88077, "Invalid property value");
            }

            try
            {
                KEK = DeriveKEK();
                SBUtils.__Global.SetLength(ref FTempOut, 32);
                int KeySize = 32;
                // A false return from the unwrap throws, so no plaintext is written. On success,
                // KeySize holds the number of bytes produced.
                if (!SBGOST2814789.__Global.KeyUnwrapCryptoPro(FUKM, FSpool, KEK, FCEKMAC, ref FTempOut, ref KeySize))
                {
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Decryption failed");
                }
                WriteToOutput(FTempOut, 0, KeySize);
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref KEK);
                SBUtils.__Global.ReleaseArray(ref FTempOut);
            }
        }

        /// <summary>
        /// Signing needs the secret key. When input is raw data, this creates a hash object for
        /// HashAlgorithm with the key's FDigestParamSet; reading that field requires the key to be
        /// a TElBuiltInGOST34102001CryptoKey.
        /// </summary>
        public override void SignInit(bool Detached)
        {
            if (FKeyMaterial == null)
            {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
            }
            if (!FKeyMaterial.IsSecret)
            {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
            }
            SBUtils.__Global.SetLength(ref FSpool, 0);
            // With FInputIsHash true, no hash object is made and the caller's bytes are spooled as
            // the hash itself.
            if (!FInputIsHash)
            {
                SBCryptoProv.TElCPParameters CPParams = new SBCryptoProv.TElCPParameters();
                try
                {
                    // The parameter list is used only to build the hash function and is freed
                    // straight after in the finally block.
                    CPParams.Add(SBCryptoProv.__Global.SB_CTXPROP_GOSTR3411_1994_PARAMSET, (FKeyMaterial as TElBuiltInGOST34102001CryptoKey).FDigestParamSet, 0);
                    FHashFunction = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(FHashAlgorithm, FHardwareCryptoUsePolicy, CPParams, null);
                }
                finally
                {
                    object TempObj = CPParams;
                    SBUtils.__Global.FreeAndNil(ref TempObj);
                    CPParams = (SBCryptoProv.TElCPParameters)TempObj;
                }
            }
        }

        /// <summary>
        /// Routes each piece of input by FInputIsHash, the same value SignInit used, so the two
        /// must not change between calls.
        /// </summary>
        public override void SignUpdate(byte[] Buffer, int Index, int Size)
        {
            if (FInputIsHash)
            {
                int FSpoolOldLength = FSpool != null ? ((System.Array)FSpool).Length : 0;
                SBUtils.__Global.SetLength(ref FSpool, FSpoolOldLength + Size);
                SBUtils.__Global.SBMove(Buffer, Index, FSpool, FSpoolOldLength, Size);
            }
            else
            {
                FHashFunction.Update(Buffer, Index, Size);
            }
        }

        /// <summary>
        /// Computes the signature once and then serves it from the output buffer. When
        /// FOutputIsStream is false and Buffer is null, it only reports the needed length through
        /// Size, so a caller can size a buffer and call again.
        /// </summary>
        public override void SignFinal(ref byte[] Buffer, int StartIndex, ref int Size)
        {
            byte[] Hash = null;
            byte[] Signature = null;
            byte[] FTempOut = null;
            byte[] FTempOut2 = null;
            byte[] Order = null;
            byte[] Prime = null;
            byte[] Param = null;
            byte[] Param2 = null;
            byte[] PrivK = null;
            byte[] BaseX = null;
            byte[] BaseY = null;

            try
            {
                // The FFinished guard keeps a second call, such as the one after a size query,
                // from signing again; that call only copies the stored output.
                if (!FFinished)
                {
                    // The spooled bytes are used as the hash as they stand, with no check on their
                    // length.
                    if (FInputIsHash)
                    {
                        SBUtils.__Global.SetLength(ref Hash, FSpool != null ? ((System.Array)FSpool).Length : 0);
                        SBUtils.__Global.SBMove(FSpool, 0, Hash, 0, Hash != null ? ((System.Array)Hash).Length : 0);
                    }
                    else
                    {
                        // The hash object is freed here, so a later sign must start with SignInit
                        // again.
                        Hash = FHashFunction.Finish();
                        object TempObj = FHashFunction;
                        SBUtils.__Global.FreeAndNil(ref TempObj);
                        FHashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction)TempObj;
                    }

                    // The digest's byte order is switched before it goes to SBGOST341001.Sign.
                    Hash = SBUtils.__Global.ChangeByteOrder(Hash);

                    Order = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_N);
                    Prime = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_P);
                    PrivK = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D);
                    Param = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_A);
                    Param2 = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_B);
                    BaseX = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_X);
                    BaseY = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Y);
                    int Bits = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT), 0);

                    // Each required curve and key property must be non-null and non-empty, or the
                    // method throws "Bad key material". The field width from
                    // SB_KEYPROP_EC_FIELD_INT is not part of this check.
                    bool TempVar = (Order == null) || (Order != null ? ((System.Array)Order).Length : 0) == 0;
                    TempVar = TempVar || (PrivK == null) || (PrivK != null ? ((System.Array)PrivK).Length : 0) == 0;
                    TempVar = TempVar || (Param == null) || (Param != null ? ((System.Array)Param).Length : 0) == 0;
                    TempVar = TempVar || (Param2 == null) || (Param2 != null ? ((System.Array)Param2).Length : 0) == 0;
                    TempVar = TempVar || (BaseX == null) || (BaseX != null ? ((System.Array)BaseX).Length : 0) == 0;
                    TempVar = TempVar || (BaseY == null) || (BaseY != null ? ((System.Array)BaseY).Length : 0) == 0;
                    TempVar = TempVar || (Prime == null) || (Prime != null ? ((System.Array)Prime).Length : 0) == 0;
                    if (TempVar)
                    {
                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
                    }

                    // The first Sign call runs with null buffers and zero sizes. The sizes it
                    // reports back are used to allocate the buffers for the second call, and a
                    // zero size at either step is treated as failure.
                    int OutSize = 0;
                    int OutSize2 = 0;
                    SBGOST341001.__Global.Sign(Hash, PrivK, Param, Param2, BaseX, BaseY, Order, Prime, Bits, ref FTempOut, ref OutSize, ref FTempOut2, ref OutSize2);
                    if (OutSize == 0 || OutSize2 == 0)
                    {
                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Signing failed");
                    }
                    SBUtils.__Global.SetLength(ref FTempOut, OutSize);
                    SBUtils.__Global.SetLength(ref FTempOut2, OutSize2);
                    if (!SBGOST341001.__Global.Sign(Hash, PrivK, Param, Param2, BaseX, BaseY, Order, Prime, Bits, ref FTempOut, ref OutSize, ref FTempOut2, ref OutSize2))
                    {
                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Signing failed");
                    }
                    if (OutSize == 0 || OutSize2 == 0)
                    {
                        throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Signing failed");
                    }
                    // Builds the fixed 64-byte signature. It is zero-filled first, the second
                    // output (FTempOut2) is right-aligned in bytes 0..31, and the first output
                    // (FTempOut) is right-aligned in bytes 32..63. For example, a 31-byte
                    // FTempOut2 lands at offset 1 and byte 0 stays zero.
                    int SigSize = 64;
                    SBUtils.__Global.SetLength(ref Signature, SigSize);
                    SBUtils.__Global.FillChar(Signature, 0, 64, 0);
                    SBUtils.__Global.SBMove(FTempOut2, 0, Signature, 32 - OutSize2, OutSize2);
                    SBUtils.__Global.SBMove(FTempOut, 0, Signature, 64 - OutSize, OutSize);
                    WriteToOutput(Signature, 0, SigSize);
                    // Set only after the signature has gone to the output, so a failed attempt can
                    // be retried.
                    FFinished = true;
                }

                if (!FOutputIsStream)
                {
                    if (Buffer == null)
                    {
                        Size = FOutput != null ? ((System.Array)FOutput).Length : 0;
                    }
                    else
                    {
                        // A caller buffer smaller than the output length throws. Otherwise Size is
                        // set to the exact output length and that many bytes are copied to Buffer
                        // at StartIndex.
                        if (Size < (FOutput != null ? ((System.Array)FOutput).Length : 0))
                        {
                            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
                        }
                        else
                        {
                            Size = FOutput != null ? ((System.Array)FOutput).Length : 0;
                            SBUtils.__Global.SBMove(FOutput, 0, Buffer, StartIndex, Size);
                        }
                    }
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref Hash);
                SBUtils.__Global.ReleaseArray(ref Signature);
                SBUtils.__Global.ReleaseArray(ref Param);
                SBUtils.__Global.ReleaseArray(ref Param2);
                SBUtils.__Global.ReleaseArray(ref Prime);
                SBUtils.__Global.ReleaseArray(ref Order);
                SBUtils.__Global.ReleaseArray(ref BaseX);
                SBUtils.__Global.ReleaseArray(ref BaseY);
                SBUtils.__Global.ReleaseArray(ref PrivK);
                SBUtils.__Global.ReleaseArray(ref FTempOut);
                SBUtils.__Global.ReleaseArray(ref FTempOut2);
            }
        }

        /// <summary>
        /// Verification needs only the public key. The signature bytes are copied at once, so the
        /// caller's array may change afterwards.
        /// </summary>
        public override void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
        {
            if (FKeyMaterial == null)
            {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
            }
            if (!FKeyMaterial.IsPublic)
            {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
            }
            SBUtils.__Global.SetLength(ref FSpool, 0);
            SBUtils.__Global.SetLength(ref FSignature, SigSize);
            SBUtils.__Global.SBMove(Signature, Index, FSignature, 0, SigSize);

            // The same hash setup as SignInit, so the raw input is hashed with HashAlgorithm and
            // the key's digest parameter set.
            if (!FInputIsHash)
            {
                SBCryptoProv.TElCPParameters CPParams = new SBCryptoProv.TElCPParameters();
                try
                {
                    CPParams.Add(SBCryptoProv.__Global.SB_CTXPROP_GOSTR3411_1994_PARAMSET, (FKeyMaterial as TElBuiltInGOST34102001CryptoKey).FDigestParamSet, 0);
                    FHashFunction = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(FHashAlgorithm, FHardwareCryptoUsePolicy, CPParams, null);
                }
                finally
                {
                    object TempObj = CPParams;
                    SBUtils.__Global.FreeAndNil(ref TempObj);
                    CPParams = (SBCryptoProv.TElCPParameters)TempObj;
                }
            }
        }

        /// <summary>
        /// Mirrors SignUpdate: it spools a ready hash or feeds the hash object, depending on
        /// FInputIsHash.
        /// </summary>
        public override void VerifyUpdate(byte[] Buffer, int Index, int Size)
        {
            if (FInputIsHash)
            {
                int FSpoolOldLength = FSpool != null ? ((System.Array)FSpool).Length : 0;
                SBUtils.__Global.SetLength(ref FSpool, FSpoolOldLength + Size);
                SBUtils.__Global.SBMove(Buffer, Index, FSpool, FSpoolOldLength, Size);
            }
            else
            {
                FHashFunction.Update(Buffer, Index, Size);
            }
        }

        /// <summary>
        /// Returns 0 when the signature is valid and 1 when it is not, including when the stored
        /// signature is not 64 bytes. Missing public key or curve properties throw instead of
        /// returning 1.
        /// </summary>
        public override int VerifyFinal()
        {
            byte[] PubX = null;
            byte[] PubY = null;
            byte[] Order = null;
            byte[] Prime = null;
            byte[] Param = null;
            byte[] Param2 = null;
            byte[] Base1X = null;
            byte[] Base1Y = null;
            byte[] FTempOut = null;
            byte[] FTempOut2 = null;
            int Result = default(int);
            byte[] Hash = null;

            try
            {
                // The hash is finished and freed first, so a wrong-length signature still releases
                // the hash object before the early return.
                if (!FInputIsHash)
                {
                    Hash = FHashFunction.Finish();
                    object TempObj = FHashFunction;
                    SBUtils.__Global.FreeAndNil(ref TempObj);
                    FHashFunction = (SBCryptoProvBuiltInHash.TElBuiltInHashFunction)TempObj;
                }
                else
                {
                    SBUtils.__Global.SetLength(ref Hash, FSpool != null ? ((System.Array)FSpool).Length : 0);
                    SBUtils.__Global.SBMove(FSpool, 0, Hash, 0, FSpool != null ? ((System.Array)FSpool).Length : 0);
                }

                // The early return happens inside the try, so the finally block still releases
                // every buffer.
                if ((FSignature != null ? ((System.Array)FSignature).Length : 0) != 64)
                {
                    Result = 1;
                    return Result;
                }

                Hash = SBUtils.__Global.ChangeByteOrder(Hash);

                int Out1Size = 32;
                int Out2Size = 32;
                SBUtils.__Global.SetLength(ref FTempOut, Out1Size);
                SBUtils.__Global.SetLength(ref FTempOut2, Out2Size);
                // Splits the signature the same way SignFinal built it: bytes 0..31 go to
                // FTempOut2 and bytes 32..63 go to FTempOut, which Verify then receives in the
                // order FTempOut, FTempOut2.
                SBUtils.__Global.SBMove(FSignature, 0, FTempOut2, 0, 32);
                SBUtils.__Global.SBMove(FSignature, 32, FTempOut, 0, 32);

                Order = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_N);
                Prime = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_P);
                Param = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_A);
                Param2 = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_B);
                Base1X = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_X);
                Base1Y = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Y);
                PubX = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QX);
                PubY = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QY);
                int Bits = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT), 0);
                // Beyond what signing needs, verification needs the public point QX and QY. Any
                // null or empty property throws.
                bool TempVar = (PubX == null) || (PubX != null ? ((System.Array)PubX).Length : 0) == 0;
                TempVar = TempVar || (PubY == null) || (PubY != null ? ((System.Array)PubY).Length : 0) == 0;
                TempVar = TempVar || (Order == null) || (Order != null ? ((System.Array)Order).Length : 0) == 0;
                TempVar = TempVar || (Param == null) || (Param != null ? ((System.Array)Param).Length : 0) == 0;
                TempVar = TempVar || (Param2 == null) || (Param2 != null ? ((System.Array)Param2).Length : 0) == 0;
                TempVar = TempVar || (Base1X == null) || (Base1X != null ? ((System.Array)Base1X).Length : 0) == 0;
                TempVar = TempVar || (Base1Y == null) || (Base1Y != null ? ((System.Array)Base1Y).Length : 0) == 0;
                TempVar = TempVar || (Prime == null) || (Prime != null ? ((System.Array)Prime).Length : 0) == 0;
                if (TempVar)
                {
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
                }

                if (SBGOST341001.__Global.Verify(Hash, PubX, PubY, FTempOut, FTempOut2, Param, Param2, Base1X, Base1Y, Order, Prime, Bits))
                {
                    Result = 0;
                }
                else
                {
                    Result = 1;
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref FTempOut);
                SBUtils.__Global.ReleaseArray(ref FTempOut2);
                SBUtils.__Global.ReleaseArray(ref Hash);
                SBUtils.__Global.ReleaseArray(ref Order);
                SBUtils.__Global.ReleaseArray(ref Prime);
                SBUtils.__Global.ReleaseArray(ref PubX);
                SBUtils.__Global.ReleaseArray(ref PubY);
                SBUtils.__Global.ReleaseArray(ref Param);
                SBUtils.__Global.ReleaseArray(ref Param2);
                SBUtils.__Global.ReleaseArray(ref Base1X);
                SBUtils.__Global.ReleaseArray(ref Base1Y);
            }

			return Result;
		}

        /// <summary>
        /// Returns fixed sizes regardless of input: 32 for encrypt, 64 for sign and verify, and 0
        /// for decrypt. Key material that is not a TElBuiltInGOST34102001CryptoKey, or any other
        /// operation, throws.
        /// </summary>
        public override long EstimateOutputSize(byte[] InBuffer, long InIndex, long InSize, TSBBuiltInPublicKeyOperation Operation)
        {
            if (!((object)KeyMaterial is TElBuiltInGOST34102001CryptoKey))
            {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
            }

            long Result;
            if (Operation == TSBBuiltInPublicKeyOperation.kokDecrypt)
            {
                Result = 0;
            }
            else if (Operation == TSBBuiltInPublicKeyOperation.kokVerify)
            {
                Result = 64;
            }
            else if (Operation == TSBBuiltInPublicKeyOperation.kokEncrypt)
            {
                Result = 32;
            }
            else if (Operation == TSBBuiltInPublicKeyOperation.kokSign)
            {
                Result = 64;
            }
            else
            {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");
            }
            return Result;
        }

        /// <summary>
        /// Returns the shared singleton, so every instance reports the same metaclass.
        /// </summary>
        public override TElBuiltInPublicKeyCrypto.MetaClass GetMetaClass()
        {
            return TElBuiltInGOST2001PublicKeyCrypto.MetaClass.Instance;
        }

        /// <summary>
        /// The one supported algorithm id is 29706. Meta is not used.
        /// </summary>
        protected internal static bool IsAlgorithmSupported(TElBuiltInPublicKeyCrypto.MetaClass Meta, TSBAlgorithm Alg)
        {
            bool Result = Alg == 29706;
            return Result;
        }

        /// <summary>
        /// Returns false for every OID.
        /// </summary>
        protected internal static bool IsAlgorithmSupported(TElBuiltInPublicKeyCrypto.MetaClass Meta, byte[] OID)
        {
            bool Result = false;
            return Result;
        }

        /// <summary>
        /// GetName and GetDescription return fixed strings that do not depend on Meta.
        /// </summary>
        protected internal static string GetName(TElBuiltInPublicKeyCrypto.MetaClass Meta)
        {
            string Result = "GOST3410_2001";
            return Result;
        }

        protected internal static string GetDescription(TElBuiltInPublicKeyCrypto.MetaClass Meta)
        {
            string Result = "Implements GOST 34.10-2001 signing and key derivation functions";
            return Result;
        }

        /// <summary>
        /// A metaclass corresponding to the TElBuiltInGOST2001PublicKeyCrypto class.
        /// </summary>
        public class MetaClass : TElBuiltInPublicKeyCrypto.MetaClass
        {
            /// <summary>
            /// Protected so that instances come only from the static constructor, which creates
            /// Instance.
            /// </summary>
            protected MetaClass() : base()
            {
            }

            /// <summary>
            /// Single shared metaclass, assigned once in the static constructor and used by all of
            /// the class's static helpers.
            /// </summary>
            public static readonly TElBuiltInGOST2001PublicKeyCrypto.MetaClass Instance;

            static MetaClass()
            {
                Instance = new TElBuiltInGOST2001PublicKeyCrypto.MetaClass();
            }

            /// <summary>
            /// The type the provider instantiates for this metaclass.
            /// </summary>
            public override System.Type ActualType()
            {
                return typeof(TElBuiltInGOST2001PublicKeyCrypto);
            }

            /// <summary>
            /// These overrides forward to the outer class's static methods, which in turn pass
            /// Instance to the MetaClass-taking overloads.
            /// </summary>
            protected internal override bool IsAlgorithmSupported(TSBAlgorithm Alg)
            {
                return TElBuiltInGOST2001PublicKeyCrypto.IsAlgorithmSupported(Alg);
            }

            protected internal override bool IsAlgorithmSupported(byte[] OID)
            {
                return TElBuiltInGOST2001PublicKeyCrypto.IsAlgorithmSupported(OID);
            }

            protected internal override string GetName()
            {
                return TElBuiltInGOST2001PublicKeyCrypto.GetName();
            }

            protected internal override string GetDescription()
            {
                return TElBuiltInGOST2001PublicKeyCrypto.GetDescription();
            }

            public override object @new(byte[] OID)
            {
                return new TElBuiltInGOST2001PublicKeyCrypto(OID);
            }

            public override object @new(TSBAlgorithm Alg)
            {
                return new TElBuiltInGOST2001PublicKeyCrypto(Alg);
            }

            public override object @new()
            {
                return new TElBuiltInGOST2001PublicKeyCrypto();
            }

        }
    }
}
