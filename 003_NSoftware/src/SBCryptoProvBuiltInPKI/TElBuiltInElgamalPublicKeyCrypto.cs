/*
 * Performs Elgamal encryption, decryption, signing and verification on top of the built-in
 * public-key crypto base class, using Init, Update and Final phases. Update calls append input to
 * the byte buffer FSpool, or feed a hash function when FInputIsHash is false. Each Final method
 * turns the buffered bytes and the key's P, G, X or Y properties into big integers, runs the
 * SBElgamal routine, and encodes the two-part result for WriteToOutput. When the key object
 * carries a computation token, signing and encryption are finished by the global async calculator
 * instead. A nested MetaClass singleton acts as the factory and reports the single accepted
 * algorithm number.
 */
using System;
using SBMath;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBCryptoProvBuiltInHash;
using SBPKIAsync;

namespace SBCryptoProvBuiltInPKI
{
	public class TElBuiltInElgamalPublicKeyCrypto : TElBuiltInPublicKeyCrypto
	{
        /// <summary>
        /// Collects every byte passed to the Update methods since the last Init. Encryption treats
        /// the whole buffer as one number, decryption as one encoded pair, and hash-input signing
        /// or verifying as the finished digest.
        /// </summary>
        private byte[] FSpool;
        /// <summary>
        /// Created by SignInit or VerifyInit only when FInputIsHash is false, and freed by the
        /// matching Final call or by Destroy.
        /// </summary>
        private TElBuiltInHashFunction FHashFunction;
        /// <summary>
        /// Private copy of the signature given to VerifyInit, decoded later by VerifyFinal.
        /// </summary>
        private byte[] FSignature;
        /// <summary>
        /// Algorithm id handed to the hash function. It is read only in SignInit and VerifyInit, so
        /// changing it after Init does not affect the running operation.
        /// </summary>
        private int FHashAlgorithm;

        /// <summary>
        /// Both capabilities are reported without conditions; whether a given key fits is checked
        /// later in the Init methods.
        /// </summary>
        protected internal override bool GetSupportsEncryption()
        {
            bool Result;
            Result = true;
            return Result;
        }

        protected internal override bool GetSupportsSigning()
        {
            bool Result;
            Result = true;
            return Result;
        }

        /// <summary>
        /// Accepts only key material whose Algorithm equals 29699, the same id SupportsAlgorithm
        /// accepts. Anything else throws the "Bad key material" error and leaves the previous key
        /// in place.
        /// </summary>
        protected internal override void  SetKeyMaterial(TElCustomCryptoKey  Material)
		{
			if (Material.Algorithm != 29699)
				throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
			FKeyMaterial = Material;
		}

        /// <summary>
        /// These static forms forward to the SupportsAlgorithm, GetAlgorithmName and
        /// GetAlgorithmDescription helpers with the MetaClass singleton, which those helpers
        /// ignore.
        /// </summary>
        protected internal static bool IsAlgorithmSupported(int Alg)
        {
            return SupportsAlgorithm(TElBuiltInElgamalPublicKeyCrypto.MetaClass.Instance, Alg);
        }

        protected internal static bool IsAlgorithmSupported(byte[] OID)
        {
            return SupportsAlgorithm(TElBuiltInElgamalPublicKeyCrypto.MetaClass.Instance, OID);
        }

        protected internal static string GetName()
        {
            return GetAlgorithmName(TElBuiltInElgamalPublicKeyCrypto.MetaClass.Instance);
        }

        protected internal static string GetDescription()
        {
            return GetAlgorithmDescription(TElBuiltInElgamalPublicKeyCrypto.MetaClass.Instance);
        }

        protected internal override void WriteToOutput(byte[] Buffer, int Index, int Size)
		{
			base.WriteToOutput(Buffer, Index, Size);
		}

		/// <summary>
		/// Returns to the default mode, in which Sign and Verify input is taken as a finished hash,
		/// and sets the hash id back to the constructor default.
		/// </summary>
		protected internal override void Reset()
		{
			base.Reset();
			FInputIsHash = true;
			FHashAlgorithm = 28929;
		}

		/// <summary>
		/// SupportsAlgorithm for an OID returns false for every input, so this constructor throws
		/// the "Unsupported algorithm" error for any OID.
		/// </summary>
		public TElBuiltInElgamalPublicKeyCrypto(byte[] OID) : base()
		{
			if (!IsAlgorithmSupported(OID))
				throw new EElBuiltInCryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(OID));
			FHashAlgorithm = 28929;
		}

		/// <summary>
		/// Only 29699 passes this check; the parameterless constructor below passes that value.
		/// </summary>
		public TElBuiltInElgamalPublicKeyCrypto(int Alg) : base()
		{
			if (!IsAlgorithmSupported(Alg))
				throw new EElBuiltInCryptoProviderError(88081, "Unsupported algorithm ({0})", Alg);
			FHashAlgorithm = 28929;
		}

		public TElBuiltInElgamalPublicKeyCrypto() : this(29699)
		{
		}

		/// <summary>
		/// Releases both buffers and, if a Sign or Verify operation was started but not finished,
		/// the hash function it created, before the base teardown runs.
		/// </summary>
		public override void  Destroy()
		{
			SBUtils.__Global.ReleaseArray(ref FSpool);
			SBUtils.__Global.ReleaseArray(ref FSignature);
			if (FHashFunction != null)
			{
				// FreeAndNil takes an object ref, so the field goes through a local and the result
				// is written back.
				object tmp = FHashFunction;
				SBUtils.__Global.FreeAndNil(ref tmp);
				FHashFunction = (TElBuiltInHashFunction)tmp;
			}
			base.Destroy();
		}

		/// <summary>
		/// Clears FSpool and, when the input is raw data rather than a hash, creates a fresh hash
		/// function with the current HashAlgorithm and hardware policy. This must run before
		/// SignUpdate, which uses that object.
		/// </summary>
		public override void  SignInit(bool  Detached)
		{
			if (FKeyMaterial == null)
				throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
			SBUtils.__Global.SetLength(ref FSpool, 0);
			if (!FInputIsHash)
			{
				FHashFunction = new TElBuiltInHashFunction(FHashAlgorithm, FHardwareCryptoUsePolicy, (TElCPParameters)null, (TElCustomCryptoKey)null);
			}
		}

		/// <summary>
		/// In hash mode the pieces are appended to FSpool, so a digest may arrive over several
		/// calls; for example, calls of 16 and 4 bytes leave a 20-byte FSpool. Otherwise the data
		/// streams into the hash function.
		/// </summary>
		public override void  SignUpdate(byte[] Buffer, int Index, int Size)
		{
			if (FInputIsHash)
			{
				int temp = (FSpool == null ? 0 : FSpool.Length);
                SBUtils.__Global.SetLength(ref FSpool, temp + Size);
                SBUtils.__Global.SBMove(Buffer, Index, FSpool, temp, Size);
			}
			else
				FHashFunction.Update(Buffer, Index, Size);
		}

		/// <summary>
		/// Computes the signature only once, guarded by FFinished, and then copies the output out.
		/// A caller can pass a null Buffer to learn the needed Size, then call again with a large
		/// enough buffer; that second call skips the computation and only copies.
		/// </summary>
		public override void  SignFinal(ref byte[] Buffer, int StartIndex, ref int Size)
		{
            byte[] hash = null;
            int len;
            byte[] pbResult = null;
            byte[] pbR = null;
            byte[] pbS = null;
            byte[] p = null, g_ = null, x_ = null;

			try
			{
				if (!FFinished)
				{
					if (FInputIsHash)
					{
                        // Copies the spooled digest so that the finally block can release the copy
                        // without touching FSpool.
                        SBUtils.__Global.SetLength(ref hash, FSpool == null ? 0 : FSpool.Length);
                        SBUtils.__Global.SBMove(FSpool, 0, hash, 0, hash == null ? 0 : hash.Length);
					}
					else
					{
						// Finishing the hash yields the digest, and the hash object is freed at
						// once, leaving FHashFunction nil.
						hash = FHashFunction.Finish();
                        object tmp = FHashFunction;
						SBUtils.__Global.FreeAndNil(ref tmp);
                        FHashFunction = (TElBuiltInHashFunction)tmp;
					}
					TLInt r, s, g, x, k, h;
                    SBMath.__Global.LCreate(out g);
                    SBMath.__Global.LCreate(out h);
                    SBMath.__Global.LCreate(out x);
                    SBMath.__Global.LCreate(out k);
                    SBMath.__Global.LCreate(out r);
                    SBMath.__Global.LCreate(out s);
                    try
					{
                        // Without a computation token the signature is computed locally from the
                        // key's P, G and X properties. With a token, the async calculator
                        // completes it from the token, X and the digest.
                        if (!(KeyMaterial is TElBuiltInElgamalCryptoKey) || (KeyMaterial as TElBuiltInElgamalCryptoKey).FToken == null)
						{
							p = KeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P, SBUtils.__Global.EmptyArray());
							x_ = KeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_X, SBUtils.__Global.EmptyArray());
							g_ = KeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G, SBUtils.__Global.EmptyArray());
							// The digest, P, G and X are loaded into r, g, h and x in that order
							// and passed to Sign, which fills s and k.
							SBUtils.__Global.PointerToLInt(ref r, hash);
							SBUtils.__Global.PointerToLInt(ref g, p);
							SBUtils.__Global.PointerToLInt(ref h, g_);
							SBUtils.__Global.PointerToLInt(ref x, x_);
							SBElgamal.__Global.Sign(r, g, h, x, s, k);
						}
						else
						{
							x_ = KeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_X, SBUtils.__Global.EmptyArray());
                            SBUtils.__Global.PointerToLInt(ref x, x_);
                            // Here the digest is loaded with an explicit start index and length.
                            SBUtils.__Global.PointerToLInt(ref r, hash, 0, hash == null ? 0 : hash.Length);
							try
							{
								SBPKIAsync.__Global.GetGlobalAsyncCalculator().EndElgamalSigning((KeyMaterial as TElBuiltInElgamalCryptoKey).FToken, x, r, s, k);
							}
							finally
							{
                                // The token is freed whether or not EndElgamalSigning succeeded,
                                // but only when the key's FReleaseToken flag is set; otherwise the
                                // key keeps owning it.
                                TElBuiltInElgamalCryptoKey material;
                                material = (KeyMaterial as TElBuiltInElgamalCryptoKey);
								if (material.FReleaseToken)
								{
                                    object tmp = material.FToken;
									SBUtils.__Global.FreeAndNil(ref tmp);
									material.FToken = (TElPublicKeyComputationToken)tmp;
								}
							}
						}
						// Each buffer is sized at four bytes per unit of its big integer's Length.
						// s becomes the first encoded part and k the second.
						SBUtils.__Global.SetLength(ref pbR, s.Length * 4);
						SBUtils.__Global.SetLength(ref pbS, k.Length * 4);
						SBUtils.__Global.LIntToPointer(s, ref pbR);
						SBUtils.__Global.LIntToPointer(k, ref pbS);
						// EncodeResult runs twice. The first call, with an empty pbResult, yields
						// the encoded length in len; pbResult is then sized to it, and the second
						// call writes the encoding.
						len = 0;
						SBElgamal.__Global.EncodeResult(pbR, pbS, ref pbResult, ref len);
						SBUtils.__Global.SetLength(ref pbResult, len);
						SBElgamal.__Global.EncodeResult(pbR, pbS, ref pbResult, ref len);
						WriteToOutput(pbResult, 0, len);
					}
					finally
					{
						// The big integers are destroyed even when signing throws.
						SBMath.__Global.LDestroy(ref g);
						SBMath.__Global.LDestroy(ref h);
						SBMath.__Global.LDestroy(ref x);
						SBMath.__Global.LDestroy(ref k);
						SBMath.__Global.LDestroy(ref r);
						SBMath.__Global.LDestroy(ref s);
					}
					// Set only after the output is written, so a failed attempt is computed again
					// on the next call, while a successful one is never recomputed.
					FFinished = true;
				}
				// When output goes to a stream nothing is copied here. Otherwise Buffer must hold
				// the whole output from StartIndex: with 70 bytes of output, Size 64 throws
				// "Buffer too small", while Size 80 copies 70 bytes and sets Size to 70.
				if (!FOutputIsStream)
				{
					if (Buffer == null)
						Size = FOutput==null?0:FOutput.Length;
					else
					{
						if (Size >= (FOutput==null?0:FOutput.Length))
						{
							Size = FOutput==null?0:FOutput.Length;
							SBUtils.__Global.SBMove(FOutput, 0, Buffer, StartIndex, Size);
						}
						else
							throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
					}
				}
			}
			finally
			{
				// hash holds either the spool copy or the Finish result and is released in both
				// cases, together with the arrays returned by GetKeyProp.
				SBUtils.__Global.ReleaseArray(ref hash);
				SBUtils.__Global.ReleaseArray(ref pbR);
				SBUtils.__Global.ReleaseArray(ref pbS);
				SBUtils.__Global.ReleaseArray(ref pbResult);
				SBUtils.__Global.ReleaseArray(ref p);
				SBUtils.__Global.ReleaseArray(ref g_);
				SBUtils.__Global.ReleaseArray(ref x_);
            }
        }

		/// <summary>
		/// Encryption requires key material with a public part; any previously spooled data is
		/// cleared.
		/// </summary>
		public override void  EncryptInit()
		{
			if (FKeyMaterial == null)
				throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
			if (!FKeyMaterial.IsPublic)
				throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
			SBUtils.__Global.SetLength(ref FSpool, 0);
		}

		/// <summary>
		/// The whole plaintext is buffered, and nothing is encrypted until EncryptFinal.
		/// </summary>
		public override void  EncryptUpdate(byte[] Buffer, int Index, int Size)
		{
			int temp = (FSpool == null ? 0 : FSpool.Length);
            SBUtils.__Global.SetLength(ref FSpool, temp + Size);
            SBUtils.__Global.SBMove(Buffer, Index, FSpool, temp, Size);
		}

		/// <summary>
		/// The spooled plaintext becomes one big integer m, which is encrypted with P, G and Y into
		/// the pair s and r and encoded like a signature.
		/// </summary>
		public override void  EncryptFinal()
		{
            int rs_len;
            byte[] pbR = null;
            byte[] pbS = null;
            byte[] pbResult = null;
            byte[] p_ = null, g__ = null, y_ = null;

            try
            {
                TLInt m, p, g_, y, r, s;
                SBMath.__Global.LCreate(out m);
                SBMath.__Global.LCreate(out p);
                SBMath.__Global.LCreate(out g_);
                SBMath.__Global.LCreate(out y);
                SBMath.__Global.LCreate(out s);
                SBMath.__Global.LCreate(out r);
                try
                {
                    // The same token rule as in signing applies. With a token,
                    // EndElgamalEncryption finishes the work from m alone, and the key's
                    // FReleaseToken flag decides whether the token is freed afterwards.
                    if (!(KeyMaterial is TElBuiltInElgamalCryptoKey) || (KeyMaterial as TElBuiltInElgamalCryptoKey).FToken == null)
                    {
                        p_ = KeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P, SBUtils.__Global.EmptyArray());
                        g__ = KeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G, SBUtils.__Global.EmptyArray());
                        y_ = KeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_Y, SBUtils.__Global.EmptyArray());
                        
                        SBUtils.__Global.PointerToLInt(ref m, FSpool);
                        SBUtils.__Global.PointerToLInt(ref p, p_);
                        SBUtils.__Global.PointerToLInt(ref g_, g__);
                        SBUtils.__Global.PointerToLInt(ref y, y_);
                        SBElgamal.__Global.Encrypt(m, p, g_, y, s, r);
                    }
                    else
                    {
                        try
                        {
                            SBUtils.__Global.PointerToLInt(ref m, FSpool);
                            SBPKIAsync.__Global.GetGlobalAsyncCalculator().EndElgamalEncryption((KeyMaterial as TElBuiltInElgamalCryptoKey).FToken, m, s, r);
                        }
                        finally
                        {
                            TElBuiltInElgamalCryptoKey material;
                            material = (KeyMaterial as TElBuiltInElgamalCryptoKey);
                            if (material.FReleaseToken)
                            {
                                object tmp = material.FToken;
                                SBUtils.__Global.FreeAndNil(ref tmp);
                                material.FToken = (TElPublicKeyComputationToken)tmp;
                            }
                        }
                    }
                    // The first encoded part comes from s and the second from r. DecryptFinal
                    // reads the first part into its r and the second into its s.
                    SBUtils.__Global.SetLength(ref pbR, s.Length * 4);
                    SBUtils.__Global.SetLength(ref pbS, r.Length * 4);
                    SBUtils.__Global.LIntToPointer(s, ref pbR);
                    SBUtils.__Global.LIntToPointer(r, ref pbS);
                    // Uses the same two-pass EncodeResult sizing as SignFinal.
                    rs_len = 0;
                    SBElgamal.__Global.EncodeResult(pbR, pbS, ref pbResult, ref rs_len);
                    SBUtils.__Global.SetLength(ref pbResult, rs_len);
                    SBElgamal.__Global.EncodeResult(pbR, pbS, ref pbResult, ref rs_len);
                    WriteToOutput(pbResult, 0, rs_len);
                }
                finally
                {
                    SBMath.__Global.LDestroy(ref m);
                    SBMath.__Global.LDestroy(ref p);
                    SBMath.__Global.LDestroy(ref g_);
                    SBMath.__Global.LDestroy(ref y);
                    SBMath.__Global.LDestroy(ref r);
                    SBMath.__Global.LDestroy(ref s);
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref pbR);
                SBUtils.__Global.ReleaseArray(ref pbS);
                SBUtils.__Global.ReleaseArray(ref pbResult);
                SBUtils.__Global.ReleaseArray(ref p_);
                SBUtils.__Global.ReleaseArray(ref g__);
                SBUtils.__Global.ReleaseArray(ref y_);
            }
        }

		/// <summary>
		/// Decryption requires key material with a secret part; any previously spooled data is
		/// cleared.
		/// </summary>
		public override void  DecryptInit()
		{
			if (FKeyMaterial == null)
				throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
			if (!FKeyMaterial.IsSecret)
				throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
			SBUtils.__Global.SetLength(ref FSpool, 0);
		}

		public override void  DecryptUpdate(byte[] Buffer, int Index, int Size)
		{
			int temp = (FSpool == null ? 0 : FSpool.Length);
            SBUtils.__Global.SetLength(ref FSpool, temp + Size);
			SBUtils.__Global.SBMove(Buffer, Index, FSpool, temp, Size);
		}

		/// <summary>
		/// FSpool holds the encoded pair from an encryption. DecodeResult is called first with
		/// empty buffers to get the part lengths, the buffers are sized to them, and the second
		/// call fills them.
		/// </summary>
		public override void  DecryptFinal()
		{
			int rLen;
			int sLen;
			int res;
            byte[] pbR = null, pbS = null;
			byte[] temp = null;
            TLInt m, p, g, x, r, s;
            byte[] p_ = null, g_ = null, x_ = null;

			try
			{
                SBMath.__Global.LCreate(out m);
                SBMath.__Global.LCreate(out p);
                SBMath.__Global.LCreate(out g);
                SBMath.__Global.LCreate(out x);
                SBMath.__Global.LCreate(out r);
                SBMath.__Global.LCreate(out s);
                try
                {
                    p_ = KeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P, SBUtils.__Global.EmptyArray());
                    g_ = KeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G, SBUtils.__Global.EmptyArray());
                    x_ = KeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_X, SBUtils.__Global.EmptyArray());
                    SBUtils.__Global.PointerToLInt(ref m, FSpool);
                    SBUtils.__Global.PointerToLInt(ref p, p_);
                    SBUtils.__Global.PointerToLInt(ref g, g_);
                    SBUtils.__Global.PointerToLInt(ref x, x_);
                    rLen = 0;
                    sLen = 0;
                    SBElgamal.__Global.DecodeResult(FSpool, ref pbR, ref rLen, ref pbS, ref sLen);
                    SBUtils.__Global.SetLength(ref pbR, rLen);
                    SBUtils.__Global.SetLength(ref pbS, sLen);
                    SBElgamal.__Global.DecodeResult(FSpool, ref pbR, ref rLen, ref pbS, ref sLen);
                    SBUtils.__Global.PointerToLInt(ref r, pbR, rLen);
                    SBUtils.__Global.PointerToLInt(ref s, pbS, sLen);
                    SBElgamal.__Global.Decrypt(p, g, x, r, s, m);
                    // The output buffer starts at four bytes per unit of m's Length. LIntToPointer
                    // updates res, so only res bytes are written out.
                    res = m.Length * 4;
                    SBUtils.__Global.SetLength(ref temp, res);
                    SBUtils.__Global.LIntToPointer(m, ref temp, ref res);
                    WriteToOutput(temp, 0, res);
                }
                finally
                {
                    SBMath.__Global.LDestroy(ref m);
                    SBMath.__Global.LDestroy(ref p);
                    SBMath.__Global.LDestroy(ref g);
                    SBMath.__Global.LDestroy(ref x);
                    SBMath.__Global.LDestroy(ref r);
                    SBMath.__Global.LDestroy(ref s);
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref pbR);
                SBUtils.__Global.ReleaseArray(ref pbS);
                SBUtils.__Global.ReleaseArray(ref temp);
                SBUtils.__Global.ReleaseArray(ref p_);
                SBUtils.__Global.ReleaseArray(ref g_);
                SBUtils.__Global.ReleaseArray(ref x_);
            }
		}

		/// <summary>
		/// The signature is copied into FSignature here, so the caller's array may change before
		/// VerifyFinal. A hash function is created only when the input is raw data.
		/// </summary>
		public override void  VerifyInit(bool  Detached, byte[] Signature, int Index, int SigSize)
		{
			if (FKeyMaterial == null)
				throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
			if (!FKeyMaterial.IsPublic)
				throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
			SBUtils.__Global.SetLength(ref FSpool, 0);
			SBUtils.__Global.SetLength(ref FSignature, SigSize);
			SBUtils.__Global.SBMove(Signature, Index, FSignature, 0, SigSize);
			if (!FInputIsHash)
			{
				FHashFunction = new TElBuiltInHashFunction(FHashAlgorithm, FHardwareCryptoUsePolicy, (TElCPParameters)null, (TElCustomCryptoKey)null);
			}
		}

		/// <summary>
		/// Uses the same two modes as SignUpdate: append to FSpool for a ready digest, or stream
		/// into the hash function.
		/// </summary>
		public override void  VerifyUpdate(byte[] Buffer, int Index, int Size)
		{
			if (FInputIsHash)
			{
				int temp = (FSpool == null ? 0 : FSpool.Length);
                SBUtils.__Global.SetLength(ref FSpool, temp + Size);
                SBUtils.__Global.SBMove(Buffer, Index, FSpool, temp, Size);
			}
			else
				FHashFunction.Update(Buffer, Index, Size);
		}

		/// <summary>
		/// Returns 0 when the signature verifies and 1 when decoding or the check fails. The digest
		/// comes either from the hash function, which is freed here, or from a copy of FSpool.
		/// </summary>
		public override int VerifyFinal()
		{
            byte[] p_ = null, g_ = null, y_ = null;
            int result;
            int rLen;
            int sLen;
            byte[] pbR = null, pbS = null, pbResult = null;
            TLInt r, s, g, y, p, x;
            object tmpv;
            
            try
			{
				if (!FInputIsHash)
				{
					pbResult = FHashFunction.Finish();
					tmpv = FHashFunction;
					SBUtils.__Global.FreeAndNil(ref tmpv);
					FHashFunction = (TElBuiltInHashFunction)tmpv;
				}
				else
				{
					SBUtils.__Global.SetLength(ref pbResult, FSpool == null ? 0 : FSpool.Length);
					SBUtils.__Global.SBMove(FSpool, 0, pbResult, 0, FSpool == null ? 0 : FSpool.Length);
				}
				SBMath.__Global.LCreate(out x);
				SBMath.__Global.LCreate(out g);
				SBMath.__Global.LCreate(out p);
				SBMath.__Global.LCreate(out y);
				SBMath.__Global.LCreate(out r);
				SBMath.__Global.LCreate(out s);
				try
				{
					// P, G and Y are loaded into g, p and y and passed to Verify together with the
					// digest x and the decoded r and s.
					p_ = KeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_P, SBUtils.__Global.EmptyArray());
					g_ = KeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_G, SBUtils.__Global.EmptyArray());
					y_ = KeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_ELGAMAL_Y, SBUtils.__Global.EmptyArray());
					SBUtils.__Global.PointerToLInt(ref g, p_);
					SBUtils.__Global.PointerToLInt(ref p, g_);
					SBUtils.__Global.PointerToLInt(ref y, y_);
					rLen = 0;
					sLen = 0;
					SBElgamal.__Global.DecodeResult(FSignature, ref pbR, ref rLen, ref pbS, ref sLen);
					SBUtils.__Global.SetLength(ref pbR, rLen);
					SBUtils.__Global.SetLength(ref pbS, sLen);
					// Only the second DecodeResult call is checked, because the first runs with
					// empty buffers to obtain the lengths. On failure 1 is returned, and the
					// finally blocks still free everything.
					if (!SBElgamal.__Global.DecodeResult(FSignature, ref pbR, ref rLen, ref pbS, ref sLen))
					{
						result = 1;
						return result;
					}
					SBUtils.__Global.PointerToLInt(ref r, pbR, rLen);
					SBUtils.__Global.PointerToLInt(ref s, pbS, sLen);
					SBUtils.__Global.PointerToLInt(ref x, pbResult);
					result = SBElgamal.__Global.Verify(x, g, p, y, r, s) ? 0 : 1;
				}
				finally
				{
					SBMath.__Global.LDestroy(ref x);
					SBMath.__Global.LDestroy(ref g);
					SBMath.__Global.LDestroy(ref p);
					SBMath.__Global.LDestroy(ref y);
					SBMath.__Global.LDestroy(ref r);
					SBMath.__Global.LDestroy(ref s);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref pbR);
				SBUtils.__Global.ReleaseArray(ref pbS);
				SBUtils.__Global.ReleaseArray(ref pbResult);
				SBUtils.__Global.ReleaseArray(ref p_);
				SBUtils.__Global.ReleaseArray(ref g_);
				SBUtils.__Global.ReleaseArray(ref y_);
			}
			return result;
		}

		/// <summary>
		/// Hash id used by SignInit and VerifyInit when FInputIsHash is false; Reset restores the
		/// default.
		/// </summary>
		public int HashAlgorithm
		{
			get
			{
				return this.FHashAlgorithm;
			}
			set
			{
				FHashAlgorithm = value;
			}
		}

        public override TElBuiltInPublicKeyCrypto.MetaClass GetMetaClass()
        {
            return TElBuiltInElgamalPublicKeyCrypto.MetaClass.Instance;
        }

        public class MetaClass : TElBuiltInPublicKeyCrypto.MetaClass
        {

            protected MetaClass() : base()
            {
            }

            public static readonly TElBuiltInElgamalPublicKeyCrypto.MetaClass Instance;

            static MetaClass()
            {
                MetaClass.Instance = new TElBuiltInElgamalPublicKeyCrypto.MetaClass();
            }

            public override Type ActualType()
            {
                return typeof(TElBuiltInElgamalPublicKeyCrypto);
            }

            protected internal override bool IsAlgorithmSupported(int Alg)
            {
                return TElBuiltInElgamalPublicKeyCrypto.SupportsAlgorithm(this, Alg);
            }

            protected internal override bool IsAlgorithmSupported(byte[] OID)
            {
                return TElBuiltInElgamalPublicKeyCrypto.SupportsAlgorithm(this, OID);
            }

            protected internal override string GetName()
            {
                return TElBuiltInElgamalPublicKeyCrypto.GetAlgorithmName(this);
            }

            protected internal override string GetDescription()
            {
                return TElBuiltInElgamalPublicKeyCrypto.GetAlgorithmDescription(this);
            }

            public override object @new(byte[] OID)
            {
                return new TElBuiltInElgamalPublicKeyCrypto(OID);
            }

            public override object @new(int Alg)
            {
                return new TElBuiltInElgamalPublicKeyCrypto(Alg);
            }

            public override object @new()
            {
                return new TElBuiltInElgamalPublicKeyCrypto();
            }
        }

        /// <summary>
        /// Accepts exactly one algorithm id, 29699; the MetaClass argument is ignored.
        /// </summary>
        protected internal static bool SupportsAlgorithm(TElBuiltInPublicKeyCrypto.MetaClass _, int Alg)
        {
            bool Result = Alg == 29699;
            return Result;
        }

        /// <summary>
        /// Returns false for any OID, so no algorithm can be selected by OID.
        /// </summary>
        protected internal static bool SupportsAlgorithm(TElBuiltInPublicKeyCrypto.MetaClass _, byte[] OID)
        {
            bool Result = false;
            return Result;
        }

        /// <summary>
        /// Both the name and the description are fixed strings that ignore the MetaClass argument.
        /// </summary>
        protected internal static string GetAlgorithmName(TElBuiltInPublicKeyCrypto.MetaClass _)
        {
            string Result = "Elgamal";
            return Result;
        }

        protected internal static string GetAlgorithmDescription(TElBuiltInPublicKeyCrypto.MetaClass _)
        {
            string Result = "Implements Elgamal encryption and signing functions";
            return Result;
        }

    }

}
