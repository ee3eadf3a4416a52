/*
 * Holds the state of one Key Vault signing or encryption operation. The constructor reads the
 * key's algorithm, size and handle and, from the optional parameters, picks the vault signature or
 * encryption algorithm. Callers then feed input through AppendData, which grows the Data buffer,
 * and hand the finished output to StoreResult. IsFinished turns true once a non-empty result is
 * stored, and GetResult returns it. Block size, digest size, mode, padding, context properties and
 * cloning are not supported and throw, and the key size is read-only.
 */
namespace SBCryptoProvKeyVault
{
	using SBCryptoProv;
	using SBKeyVault;
	using SBCryptoProvKeyVault;
	using SBUtils;
	
	
	internal class TElKeyVaultCryptoContext : SBCryptoProv.TElCustomCryptoContext
	{
		
		/// <summary>
		/// Input collected so far; it starts empty and only grows, through AppendData.
		/// </summary>
		protected internal byte[] FData;
		protected internal TSBKeyVaultEncryptionAlgorithm FEncryptionAlgorithm;
		protected internal int FHashAlgorithm;
		protected internal int FKeyAlgorithm;
		protected internal int FKeyBits;
		protected internal string FKeyName;
		/// <summary>
		/// The operation code given to the constructor; 4 and 6 take the signature path there.
		/// </summary>
		protected internal int FOperation;
		/// <summary>
		/// Output of the operation; it is empty until StoreResult, and its length decides
		/// IsFinished.
		/// </summary>
		protected internal byte[] FResult;
		protected internal TSBKeyVaultSignatureAlgorithm FSignatureAlgorithm;

		/// <summary>
		/// Falls back to vaultRSA1_5 when Params is null, has no scheme, or names a scheme other
		/// than OAEP; only the OAEP scheme reaches the hash check below.
		/// </summary>
		protected internal TSBKeyVaultEncryptionAlgorithm DetermineEncryptionAlgorithm(int KeyAlgorithm, TElCPParameters Params)
		{
            byte[] Scheme = { };
            byte[] HashID = { };
            TSBKeyVaultEncryptionAlgorithm R = TSBKeyVaultEncryptionAlgorithm.vaultRSA1_5;
            if (Params == null)
            {
                return R;
            }
            Scheme = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME);
            if (((Scheme != null) ? Scheme.Length : 0) > 0)
            {
                if (SBUtils.__Global.CompareContent(Scheme, SBCryptoProv.__Global.SB_ALGSCHEME_OAEP))
                {
                    // OAEP scheme.
                    HashID = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM);
                    // Only an explicit SHA-256 hash selects OAEP-256. A missing hash or any other
                    // hash selects plain OAEP, whose hash is SHA-1.
                    if (((HashID != null) ? HashID.Length : 0) > 0 && SBUtils.__Global.CompareContent(HashID, SBConstants.__Global.SB_OID_SHA256))
                    {
                        R = TSBKeyVaultEncryptionAlgorithm.vaultRSA_OAEP_256;
                    }
                    else
                    {
                        R = TSBKeyVaultEncryptionAlgorithm.vaultRSA_OAEP;
                    }
                }
            }
            return R;
        }

        /// <summary>
        /// Starts from a default chosen only by key algorithm (29697 gives vaultRS256, anything
        /// else vaultES256) and refines it from the scheme, hash, MGF hash or curve; any value not
        /// matched below leaves the default. For example, key algorithm 29697 with the PSS scheme
        /// and an MGF hash mapping to 517 yields vaultPS384, while PSS with no MGF property stays
        /// vaultRS256.
        /// </summary>
        protected internal TSBKeyVaultSignatureAlgorithm DetermineSignatureAlgorithm(int KeyAlgorithm, int HashAlgorithm, string Curve, TElCPParameters Params)
        {
            TSBKeyVaultSignatureAlgorithm R;
            byte[] Scheme = { };
            byte[] MgfHashOid = { };
            int MgfHashAlgorithm = 0;
            if (KeyAlgorithm == 29697)
            {
                R = TSBKeyVaultSignatureAlgorithm.vaultRS256;
            }
            else
            {
                R = TSBKeyVaultSignatureAlgorithm.vaultES256;
            }
            if (Params == null)
            {
                return R;
            }

            if (KeyAlgorithm == 29697)
            {
                Scheme = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME);
                if (((Scheme != null) ? Scheme.Length : 0) > 0)
                {
                    if (SBUtils.__Global.CompareContent(Scheme, SBCryptoProv.__Global.SB_ALGSCHEME_PKCS1))
                    {
                        // Hash codes other than the three listed keep vaultRS256; HashAlgorithm is
                        // read only on this PKCS#1 branch.
                        switch (HashAlgorithm)
                        {
                            case 28932:
                                {
                                    R = TSBKeyVaultSignatureAlgorithm.vaultRS256;
                                    break;
                                }

                            case 28933:
                                {
                                    R = TSBKeyVaultSignatureAlgorithm.vaultRS384;
                                    break;
                                }

                            case 28934:
                                {
                                    R = TSBKeyVaultSignatureAlgorithm.vaultRS512;
                                    break;
                                }
                        }
                    }
                    else if (SBUtils.__Global.CompareContent(Scheme, SBCryptoProv.__Global.SB_ALGSCHEME_PSS))
                    {
                        // PSS scheme. Determine MGF algorithm.
                        MgfHashOid = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_CTXPROP_MGF_ALGORITHM);
                        // The PSS variant follows the MGF hash, not HashAlgorithm; an MGF OID that
                        // maps to none of the three codes keeps vaultRS256.
                        if (((MgfHashOid != null) ? MgfHashOid.Length : 0) > 0)
                        {
                            MgfHashAlgorithm = SBConstants.__Global.GetAlgorithmByOID(MgfHashOid, false);
                            switch (MgfHashAlgorithm)
                            {
                                case 516:
                                    {
                                        R = TSBKeyVaultSignatureAlgorithm.vaultPS256;
                                        break;
                                    }

                                case 517:
                                    {
                                        R = TSBKeyVaultSignatureAlgorithm.vaultPS384;
                                        break;
                                    }

                                case 518:
                                    {
                                        R = TSBKeyVaultSignatureAlgorithm.vaultPS512;
                                        break;
                                    }
                            }
                        }
                    }
                }
            }
            else if (KeyAlgorithm == 29701)
            {
                // Curve names compare case-insensitively, so "p-384" also gives vaultES384; an
                // unknown or empty curve keeps vaultES256. Key algorithms other than 29697 and
                // 29701 get vaultES256 whatever the parameters say.
                if (SBStrUtils.__Global.StringEqualsIgnoreCase(Curve, "P-256"))
                {
                    R = TSBKeyVaultSignatureAlgorithm.vaultES256;
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Curve, "P-256K"))
                {
                    R = TSBKeyVaultSignatureAlgorithm.vaultES256K;
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Curve, "P-384"))
                {
                    R = TSBKeyVaultSignatureAlgorithm.vaultES384;
                }
                else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Curve, "P-521"))
                {
                    R = TSBKeyVaultSignatureAlgorithm.vaultES512;
                }
            }
            return R;
        }

        /// <summary>
        /// Returns the key algorithm as the constructor left it, so encryption contexts report zero
        /// here, and GetAlgorithmClass passes that same zero to the provider.
        /// </summary>
        protected internal override int GetAlgorithm()
        {
            int R = 0;
            R = FKeyAlgorithm;
            return R;
        }

        protected internal override int GetAlgorithmClass()
        {
            int R = 0;
            R = FProvider.GetAlgorithmClass(FKeyAlgorithm);
            return R;
        }

        /// <summary>
        /// Block size, digest size, mode and padding are not supported here: their getters and
        /// setters all throw 88066, so callers must not probe them.
        /// </summary>
        protected internal override int GetBlockSize()
        {
            throw new EElKeyVaultCryptoProviderError(88066, "Unsupported feature");
        }

        protected internal override int GetDigestSize()
        {
            throw new EElKeyVaultCryptoProviderError(88066, "Unsupported feature");
        }

        /// <summary>
        /// Returns 0 when Params is null or carries no hash property; otherwise returns whatever
        /// GetHashAlgorithmByOID maps the OID to.
        /// </summary>
        protected internal int GetHashAlgorithm(TElCPParameters Params)
        {
            int R = 0;
            byte[] Oid = { };
            if (Params == null)
            {
                return R;
            }
            Oid = Params.GetFirstValueByOID(SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM);
            if (((Oid != null) ? Oid.Length : 0) == 0)
            {
                return R;
            }
            R = SBConstants.__Global.GetHashAlgorithmByOID(Oid);
            return R;
        }

        /// <summary>
        /// The key size is fixed from Key.Bits in the constructor; SetKeySize throws 88091 instead
        /// of changing it.
        /// </summary>
        protected internal override int GetKeySize()
        {
            int R = 0;
            R = FKeyBits;
            return R;
        }

        protected internal override int GetMode()
        {
            throw new EElKeyVaultCryptoProviderError(88066, "Unsupported feature");
        }

        protected internal override int GetPadding()
        {
            throw new EElKeyVaultCryptoProviderError(88066, "Unsupported feature");
        }

        protected internal override void SetBlockSize(int Value)
        {
            throw new EElKeyVaultCryptoProviderError(88066, "Unsupported feature");
        }

        protected internal override void SetDigestSize(int Value)
        {
            throw new EElKeyVaultCryptoProviderError(88066, "Unsupported feature");
        }

        protected internal override void SetKeySize(int Value)
        {
            throw new EElKeyVaultCryptoProviderError(88091, "Cannot modify read-only property");
        }

        protected internal override void SetMode(int Value)
        {
            throw new EElKeyVaultCryptoProviderError(88066, "Unsupported feature");
        }

        protected internal override void SetPadding(int Value)
        {
            throw new EElKeyVaultCryptoProviderError(88066, "Unsupported feature");
        }

        /// <summary>
        /// Key supplies the provider, algorithm, bits, curve and handle; Params may be null, in
        /// which case the Determine methods return their defaults and the hash stays 0.
        /// </summary>
        public TElKeyVaultCryptoContext(int Operation, TElKeyVaultCryptoKey Key, TElCPParameters Params) : base()
        {
            FProvider = Key.CryptoProvider;
            FOperation = Operation;
            // Both buffers start as empty arrays so that AppendData can concatenate from the first
            // call and IsFinished reports false until a result arrives.
            FData = SBUtils.__Global.EmptyArray();
            FResult = SBUtils.__Global.EmptyArray();
            FKeyAlgorithm = Key.Algorithm;
            FKeyName = Key.GetKeyHandle();
            // Operations 4 and 6 select a signature algorithm and record the hash. All other
            // operations are treated as encryption and zero the hash and key algorithm. Both
            // record the key size.
            if (Operation == 4 || Operation == 6)
            {
                FHashAlgorithm = GetHashAlgorithm(Params);
                FKeyBits = Key.Bits;
                FSignatureAlgorithm = DetermineSignatureAlgorithm(FKeyAlgorithm, FHashAlgorithm, Key.GetCurve(), Params);
            }
            else
            {
                FHashAlgorithm = 0;
                FKeyAlgorithm = 0;
                FKeyBits = Key.Bits;
                FEncryptionAlgorithm = DetermineEncryptionAlgorithm(FKeyAlgorithm, Params);
            }
        }

        public override void Destroy()
        {
            SBUtils.__Global.ReleaseArray(ref FData);
            SBUtils.__Global.ReleaseString(ref FKeyName);
            SBUtils.__Global.ReleaseArray(ref FResult);
            base.Destroy();
        }

        public void AppendData(byte[] Data)
        {
            // Each call appends after the earlier input, so two calls with 3 and 5 bytes leave an
            // 8-byte Data buffer.
            FData = SBUtils.__Global.SBConcatArrays(FData, Data);
        }

        /// <summary>
        /// Cloning always throws 88093, so every operation needs its own context built by the
        /// constructor.
        /// </summary>
        public override TElCustomCryptoContext Clone(TElCPParameters Params = null)
        {
            throw new EElKeyVaultCryptoProviderError(88093, "Cannot clone a context");
        }

        public override long EstimateOutputSize(long InSize)
        {
            long R = 0;
            // The estimate is the key size in bytes plus one. For example, a 2048-bit key gives
            // 257.
            R = (GetKeySize() >> 3) + 1;
            return R;
        }

        /// <summary>
        /// Context properties can be neither read nor written; GetContextProp and SetContextProp
        /// both throw 88067.
        /// </summary>
        public override byte[] GetContextProp(byte[] PropID, byte[] Default = null)
        {
            throw new EElKeyVaultCryptoProviderError(88067, "Unsupported operation");
        }

        /// <summary>
        /// Returns the stored array itself, not a copy; it is empty before StoreResult and after
        /// ResetResult.
        /// </summary>
        public byte[] GetResult()
        {
            byte[] R = { };
            R = FResult;
            return R;
        }

        public bool IsFinished()
        {
            bool R = false;
            // Finished means a non-empty result, so storing an empty array leaves the context
            // unfinished.
            R = !(((FResult != null) ? FResult.Length : 0) == 0);
            return R;
        }

        /// <summary>
        /// Releases the stored result and puts back an empty array, so IsFinished returns false
        /// again and GetResult returns an empty array.
        /// </summary>
        public void ResetResult()
        {
            SBUtils.__Global.ReleaseArray(ref FResult);
            FResult = SBUtils.__Global.EmptyArray();
        }

        public override void SetContextProp(byte[] PropID, byte[] Value)
        {
            throw new EElKeyVaultCryptoProviderError(88067, "Unsupported operation");
        }

        /// <summary>
        /// Replaces any earlier result with what CloneArray returns for Data; a non-empty result
        /// marks the context finished.
        /// </summary>
        public void StoreResult(byte[] Data)
        {
            FResult = SBUtils.__Global.CloneArray(Data);
        }

        public byte[] Data
        {
            get
            {
                return FData;
            }
        }

        /// <summary>
        /// Set only on the constructor's non-signature path; for operations 4 and 6 it keeps its
        /// default value.
        /// </summary>
        public TSBKeyVaultEncryptionAlgorithm EncryptionAlgorithm
        {
            get
            {
                return FEncryptionAlgorithm;
            }
        }

        public string KeyName
        {
            get
            {
                return FKeyName;
            }
        }

        /// <summary>
        /// Set only when the constructor's operation is 4 or 6.
        /// </summary>
        public TSBKeyVaultSignatureAlgorithm SignatureAlgorithm
        {
            get
            {
                return FSignatureAlgorithm;
            }
        }
    }
}
