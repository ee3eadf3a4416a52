/*
 * Produces the server's SSH signatures and sends two simple transport messages. FindKeyByBlob maps
 * a key blob to an index in the key storage. SSH2CalculateSignature signs a hash with the key at
 * such an index. It first offers the work to each registered auth handler and falls back to the
 * built-in RSA, DSA, ECDSA or EdDSA signers only when no handler answers.
 * SSH2CalculateUserauthHostHash builds and SHA-1 hashes the fields of a hostbased user
 * authentication request. SSH2SendDisconnect and SSH2SendClientServiceAccept both put the message
 * type at index 5 of FOutBuffer and the payload from index 6, then pass the combined length to
 * SSH2SendOnTransportLayer.
 */
namespace SBSSHServer
{
    #pragma warning disable
    using SBSSHCommon;
    using System;
    using SBUtils;
    using SBSSHConstants;
    using SBSSHKeyStorage;
    using SBSSHUtils;
    using SBCryptoProv;
    using SBBaseClasses;
    using SBStrUtils;
    using SBPublicKeyCrypto;
    using SBHashFunction;
    using SBDumper;
    using SBAlgorithmIdentifier;
    using static SBUtils.__Global;
    using static SBDumper.__Global;
    using static SBSSHConstants.__Global;
    using static SBBaseClasses.__Global;
    
    public partial class TElSSHServer : TElSSHClass
    {
        /// <summary>
        /// Returns the zero-based index of the first stored key whose GetKeyBlob output equals blob
        /// byte for byte. It returns -1 when there is no key storage or no key matches. With
        /// duplicate keys the lowest index wins, because the loop returns at the first match.
        /// </summary>
        protected internal int FindKeyByBlob(Byte[] blob)
        {
            int
            Result = 0;
            int Cnt;
            Result = -1;
            if (KeyStorage == null)
                return Result;
            Cnt = KeyStorage.Count;
            // The loop counts from 1 to Cnt and subtracts one on every access, so with three keys
            // it checks indexes 0, 1 and 2.
            for (int i = 1; i <= Cnt; i++)
            {
                if (CompareContent(GetKeyBlob((TElSSHKey)(KeyStorage[i - 1])), blob))
                {
                    Result = i - 1;
                    return Result;
                }
            }
            return Result;
        }

        
        /// <summary>
        /// Signs aHash with the key at KeyIndex and returns the signature blob: the algorithm name
        /// written with WriteString, followed by the signature. A bad index closes the connection
        /// and returns an empty array. A caught exception also yields an empty array unless
        /// DefaultExceptionHandler asks for a rethrow.
        /// </summary>
        protected internal byte[] SSH2CalculateSignature(byte[] aHash, int KeyIndex)
        {
            int
                i;
            TElSSHAuthHandler V;
            int HashAlg;
            byte[] HashAll = null;
            TElHashFunction Hash;
            TElRSAPublicKeyCrypto RSA;
            TElDSAPublicKeyCrypto DSA;
            TElECDSAPublicKeyCrypto ECDSA;
            TElEdDSAPublicKeyCrypto EdDSA;
            TElPublicKeyMaterial PK;
            Boolean Owned;
            Byte[] OutB = null;
            int OutL = 0;
            Byte[] R = null, S = null, P = null;
			Byte[] tmp;
            Byte[] Result;

            if ((Dumper != null) && (!(Dumper.Level == TSBDumperDetailLevel.ddlNone)))
                DoDebug("Executing SSH2CalculateSignature", 2);
            if ((Dumper != null) && (!(Dumper.Level == TSBDumperDetailLevel.ddlNone)))
                Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2CalculateSignature", "");
            Result = EmptyArray();
            // An index below 0 or at or beyond the key count is rejected before any key is read.
            // The connection is closed with an internal error and the caller gets the empty Result
            // set just above.
            if (KeyStorage == null || KeyIndex >= FKeyStorage.Count || KeyIndex < 0)
            {
                DoError(200);
                CloseByError(1, "Internal error");
                return Result;
            }
            SetLength(ref Result, 0);
            try
            {
                i = 0;
                HashAlg = -1;
                // Each auth handler from index 0 upwards is asked for a hash algorithm for this
                // key. The loop stops at the first handler that returns something other than -1,
                // or when GetAuthHandler returns null.
                do
                {
                    V = GetAuthHandler(i);
                    i++;
                    if (V != null)
                        HashAlg = V.HashAlgFromKey(FKeyStorage[KeyIndex]);
                } while (!((V == null) || HashAlg != -1));
                // No handler chose a hash, so one is derived from the key. DSA, as a plain key or
                // as a certificate whose public key algorithm is 4, uses SHA1. ECDSA picks by
                // curve, and RSA picks by the negotiated public key algorithm unless
                // UseKexHashAlgorithmForInnerHash is set. EdDSA uses SHA512, and everything else
                // falls back to FSSH2Params.HashAlgorithm.
                if (HashAlg == -1)
                {
                    if (FKeyStorage[KeyIndex].Algorithm == /*DSA*/1
                        || (FKeyStorage[KeyIndex].KeyFormat == TSBSSHKeyFormat.kfX509 && FKeyStorage[KeyIndex].Certificate.PublicKeyAlgorithm == /*DSA*/4))
                        HashAlg = /*SHA1*/28929;
                    else if (FKeyStorage[KeyIndex].Algorithm == /*ECDSA*/2)
                    {
                        // Curve ids 1 and 8 map to SHA384, ids 2, 9, 10 and 11 map to SHA512, and
                        // any other id maps to SHA256. For example, a key with CurveID 9 is hashed
                        // with SHA512.
                        if (FKeyStorage[KeyIndex].CurveID == 1 || FKeyStorage[KeyIndex].CurveID == 8)
                            HashAlg = /*SHA384*/28933;
                        else if (FKeyStorage[KeyIndex].CurveID == 2 || FKeyStorage[KeyIndex].CurveID == 9
                            || FKeyStorage[KeyIndex].CurveID == 10 || FKeyStorage[KeyIndex].CurveID == 11)
                            HashAlg = /*SHA512*/28934;
                        else
                            HashAlg = /*SHA256*/28932;
                    }
                    else if (FKeyStorage[KeyIndex].Algorithm == /*RSA*/0
                        && (!FAdditionalSettings.UseKexHashAlgorithmForInnerHash))
                    {
                        // Values 39 and 40 are the same ones that later select SSH_RSA_SHA256_ID
                        // and SSH_RSA_SHA512_ID as the signature name, so the digest matches that
                        // name. A value of 23 also gives SHA256, and any other value gives SHA1.
                        switch (FPublicKeyAlgorithm)
                        {
                            case 23:
                                HashAlg = /*SHA256*/28932;
                                break;
                            case 39:
                                HashAlg = /*SHA256*/28932;
                                break;
                            case 40:
                                HashAlg = /*SHA512*/28934;
                                break;										
                            default:
                                HashAlg = /*SHA1*/28929;
								break;
                        }
                    }
                    else
                    {
                        if (FKeyStorage[KeyIndex].Algorithm == /*EdDSA*/3)
                            HashAlg = /*SHA512*/28934;
							else
								HashAlg = FSSH2Params.HashAlgorithm;
                    }
                }
                // aHash is hashed again with the chosen algorithm into HashAll. The RSA, DSA and
                // ECDSA branches sign HashAll with InputIsHash set; the EdDSA branch signs aHash
                // directly. A null aHash is hashed as zero bytes.
                Hash = new TElHashFunction(HashAlg, (TElCustomCryptoProvider)(null));
                try
                {
                    Hash.Update(aHash, 0, (aHash == null) ? 0 : aHash.Length);
                    HashAll = Hash.Finish();
                }
                finally
                {
                    // The hash object is freed through TempObj because FreeAndNil takes an object
                    // by reference. Every object released below uses the same pattern.
                    object TempObj = Hash;
                    FreeAndNil(ref TempObj);
                    Hash = (TElHashFunction)TempObj;
                }
                i = 0;
                Result = EmptyArray();
                // Handlers get the first chance to produce the whole signature from aHash itself.
                // The loop ends at the first non-empty result or when GetAuthHandler returns null.
                // The built-in signers below run only when no handler returned any bytes.
                do
                {
                    V = GetAuthHandler(i);
                    i++;
                    if (V != null)
                        Result = V.CalculateServerSignature((TElSSHKey)(FKeyStorage[KeyIndex]), aHash);
                } while (!((V == null) || (Result != null && Result.Length > 0)));
                if (((Result == null) ? 0 : Result.Length) == 0)
                {
                    if (FKeyStorage[KeyIndex].Algorithm == /*RSA*/0
                        || (FKeyStorage[KeyIndex].KeyFormat == TSBSSHKeyFormat.kfX509 && FKeyStorage[KeyIndex].Certificate.PublicKeyAlgorithm == /*RSA*/0))
                    {
                        // A stored key that is not X.509 is copied into new RSA key material,
                        // which this method owns and frees. For a certificate key, the
                        // certificate's own key material is borrowed, so Owned is false and it is
                        // left alone afterwards.
                        if (FKeyStorage[KeyIndex].KeyFormat != TSBSSHKeyFormat.kfX509)
                        {
                            PK = new TElRSAKeyMaterial(FCryptoProviderManager, (TElCustomCryptoProvider)null);
                            try
                            {
                                TSBSSHKeyFormat OldFormat = FKeyStorage[KeyIndex].KeyFormat;
                                try
                                {
                                    // The key's format is switched to kfBinary only for the
                                    // export, so SavePrivateKey writes the binary form that
                                    // LoadSecret receives. The finally block restores the previous
                                    // format even if the export or the load throws.
                                    FKeyStorage[KeyIndex].KeyFormat = TSBSSHKeyFormat.kfBinary;
                                    OutL = 0;
                                    (FKeyStorage[KeyIndex] as TElSSHKey).SavePrivateKey(ref OutB, ref OutL, "");
                                    SetLength(ref OutB, OutL);
                                    FKeyStorage[KeyIndex].SavePrivateKey(ref OutB, ref OutL, "");
                                    (PK as TElRSAKeyMaterial).LoadSecret(OutB, 0, OutL);
                                }
                                finally
                                {
                                    FKeyStorage[KeyIndex].KeyFormat = OldFormat;
                                }
                            }
                            catch (Exception) 
                            {
                                // If the export or load throws, the new key material is freed
                                // before the exception continues. Owned is never set on that path,
                                // so the later finally block would not free it.
                                object TempObj = PK;
                                FreeAndNil(ref TempObj);
                                PK = (TElPublicKeyMaterial)TempObj;
                                throw;
                            }
                            Owned = true;
                        }
                        else
                        {
                            PK = (FKeyStorage[KeyIndex] as TElSSHKey).Certificate.KeyMaterial;
                            Owned = false;
                        }
                        try
                        {
                            RSA = new TElRSAPublicKeyCrypto(FCryptoProviderManager, (TElCustomCryptoProvider)null);
                            try
                            {
                                RSA.KeyMaterial = PK;
                                RSA.InputIsHash = true;
                                RSA.HashAlgorithm = HashAlg;
                                // SignDetached uses the same two-call pattern: the first call
                                // yields a length in OutL, Result is sized to it, and the second
                                // call writes the signature. The final SetLength trims Result to
                                // the length actually written.
                                OutL = 0;
                                RSA.SignDetached(HashAll, 0, (HashAll == null) ? 0 : HashAll.Length, ref Result, 0, ref OutL);
                                SetLength(ref Result, OutL);
                                RSA.SignDetached(HashAll, 0, (HashAll == null) ? 0 : HashAll.Length, ref Result, 0, ref OutL);
                                SetLength(ref Result, OutL);
                            }
                            finally
                            {
                                object TempObj = RSA;
                                FreeAndNil(ref TempObj);
                                RSA = (TElRSAPublicKeyCrypto)TempObj;
                            }
                        }
                        finally
                        {
                            // Only key material created in this branch is freed; a certificate's
                            // key material stays with the certificate.
                            if (Owned)
                            {
                                object TempObj = PK;
                                FreeAndNil(ref TempObj);
                                PK = (TElPublicKeyMaterial)TempObj;
                            }
                        }
                        // Plain keys take the RSA name matching FPublicKeyAlgorithm. Certificate
                        // keys follow the negotiated server host key algorithm: 23 gives
                        // SSH_RSA2048_ID, 2 gives SSH_X509_SIGN_RSA_ID, and any other value gives
                        // SSH_RSA_ID.
                        if (FKeyStorage[KeyIndex].KeyFormat != TSBSSHKeyFormat.kfX509)
                        {
                            if (FPublicKeyAlgorithm == 39)
                                R = SSH_RSA_SHA256_ID;
                            else if (FPublicKeyAlgorithm == 40)
                                R = SSH_RSA_SHA512_ID;
                            else
                                R = SSH_RSA_ID;
                        }
                        else if (FSSH2Params.ServerHostKeyAlgorithm == 23)
                            R = SSH_RSA2048_ID;
                        else if (FSSH2Params.ServerHostKeyAlgorithm != 2)
                            R = SSH_RSA_ID;
                        else
                            R = (byte[])SSH_X509_SIGN_RSA_ID;
                        P = SBSSHUtils.__Global.WriteString(R, false);
                        S = SBSSHUtils.__Global.WriteString(Result, false);

                        // The blob is the encoded name followed by the encoded RSA signature, each
                        // wrapped separately with WriteString.
                        Result = SBConcatArrays(P, S);

						ReleaseArray(ref P);
						ReleaseArray(ref S);
                    }
                    else
                    if (FKeyStorage[KeyIndex].Algorithm == /*DSA*/1 || (FKeyStorage[KeyIndex].KeyFormat == TSBSSHKeyFormat.kfX509
                         && FKeyStorage[KeyIndex].Certificate.PublicKeyAlgorithm == /*DSA*/4))
                    {
                        // Key material is built and owned by the same rules as in the RSA branch,
                        // using DSA key material.
                        if (FKeyStorage[KeyIndex].KeyFormat != TSBSSHKeyFormat.kfX509)
                        {
                            PK = new TElDSAKeyMaterial(FCryptoProviderManager, (TElCustomCryptoProvider)null);
                            try
                            {
                                TSBSSHKeyFormat OldFormat = FKeyStorage[KeyIndex].KeyFormat;
                                try
                                {
                                    FKeyStorage[KeyIndex].KeyFormat = TSBSSHKeyFormat.kfBinary;
                                    OutL = 0;
                                    (FKeyStorage[KeyIndex] as TElSSHKey).SavePrivateKey(ref OutB, ref OutL, "");
                                    SetLength(ref OutB, OutL);
                                    FKeyStorage[KeyIndex].SavePrivateKey(ref OutB, ref OutL, "");
                                    (PK as TElDSAKeyMaterial).LoadSecret(OutB, 0, OutL);
                                }
                                finally
                                {
                                    FKeyStorage[KeyIndex].KeyFormat = OldFormat;
                                }
                            }
                            catch (Exception)
                            {
                                object TempObj = PK;
                                FreeAndNil(ref TempObj);
                                PK = (TElPublicKeyMaterial)TempObj;
                                throw;
                            }
                            Owned = true;
                        }
                        else
                        {
                            PK = FKeyStorage[KeyIndex].Certificate.KeyMaterial;
                            Owned = false;
                        }
                        try
                        {
                            DSA = new TElDSAPublicKeyCrypto(FCryptoProviderManager, (TElCustomCryptoProvider)null);
                            try
                            {
                                DSA.KeyMaterial = PK;
                                DSA.InputIsHash = true;
                                DSA.HashAlgorithm = HashAlg;
                                OutL = 0;
                                DSA.SignDetached(HashAll, 0, (HashAll == null) ? 0 : HashAll.Length, ref Result, 0, ref OutL);
                                SetLength(ref Result, OutL);
                                DSA.SignDetached(HashAll, 0, (HashAll == null) ? 0 : HashAll.Length, ref Result, 0, ref OutL);
                                int RLen, SLen;
                                RLen = 0;
                                SLen = 0;
                                // DecodeSignature splits the signature into its r and s integers,
                                // again with a sizing call followed by a writing call.
                                DSA.DecodeSignature(Result, 0, OutL, ref R, 0, ref RLen, ref S, 0, ref SLen);
                                SetLength(ref R, RLen);
                                SetLength(ref S, SLen);
                                DSA.DecodeSignature(Result, 0, OutL, ref R, 0, ref RLen, ref S, 0, ref SLen);
                                SetLength(ref R, RLen);
                                SetLength(ref S, SLen);
                                // r and s each lose their leading zero bytes and are then
                                // left-padded with zeros to 20 bytes, giving a fixed-width r
                                // followed by s. For example, an r with 19 significant bytes gets
                                // one zero byte in front, so the pair is 40 bytes.
                                tmp = R;
                                R = TrimLeadingZeros(tmp);
                            	ReleaseArray(ref tmp);

                                tmp = R;
                                R = PrefixByteArray(tmp, 20 - ((tmp != null) ? tmp.Length : 0), 0);
                                ReleaseArray(ref tmp);
                                tmp = S;
                                S = TrimLeadingZeros(tmp);
                                ReleaseArray(ref tmp);

                                tmp = S;
                                S = PrefixByteArray(tmp, 20 - ((tmp != null) ? tmp.Length : 0), 0);
                                ReleaseArray(ref tmp);

                                tmp = SBConcatArrays(R, S);
                                // The r and s pair is wrapped with WriteString once, as a single
                                // string rather than two separate integers.
                                Result = SBSSHUtils.__Global.WriteString(tmp, false);
                                ReleaseArray(ref tmp);
                               
                                ReleaseArray(ref R);
                                ReleaseArray(ref S);
                            }
                            finally
                            {
                                object TempObj = DSA;
                                FreeAndNil(ref TempObj);
                                DSA = (TElDSAPublicKeyCrypto)TempObj;
                            }
                        }
                        finally
                        {
                            if (Owned)
                            {
                                object TempObj = PK;
                                FreeAndNil(ref TempObj);
                                PK = (TElPublicKeyMaterial)TempObj;
                            }
                        }
                        // Plain DSA keys always use SSH_DSS_ID. Certificate keys use
                        // SSH_X509_SIGN_DSS_ID only when the negotiated server host key algorithm
                        // is 3.
                        if (FKeyStorage[KeyIndex].KeyFormat != TSBSSHKeyFormat.kfX509)
                            R = SSH_DSS_ID;
                        else if (FSSH2Params.ServerHostKeyAlgorithm != 3)
                            R = SSH_DSS_ID;
                        else
                            R = (byte[])SSH_X509_SIGN_DSS_ID;
                        P = SBSSHUtils.__Global.WriteString(R, false);
                        // Result already holds the wrapped r and s pair, so it is appended as is
                        // rather than wrapped a second time.
                        S = Result;

						Result = SBConcatArrays(P, S);

						ReleaseArray(ref P);
						ReleaseArray(ref S);
                    }
                    else if (FKeyStorage[KeyIndex].Algorithm == /*ECDSA*/2)
                    {
                        if (FKeyStorage[KeyIndex].KeyFormat != TSBSSHKeyFormat.kfX509)
                        {
                            PK = new TElECKeyMaterial(FCryptoProviderManager, (TElCustomCryptoProvider)null);
                            try
                            {
                                TSBSSHKeyFormat OldFormat = FKeyStorage[KeyIndex].KeyFormat;
                                (PK as TElECKeyMaterial).Curve = SSH2EllipticCurvesConversionTable[FKeyStorage[KeyIndex].CurveID];
                                try
                                {
                                    FKeyStorage[KeyIndex].KeyFormat = TSBSSHKeyFormat.kfBinary;
                                    OutL = 0;
                                    (FKeyStorage[KeyIndex] as TElSSHKey).SavePrivateKey(ref OutB, ref OutL, "");
                                    SetLength(ref OutB, OutL);
                                    FKeyStorage[KeyIndex].SavePrivateKey(ref OutB, ref OutL, "");
                                    (PK as TElECKeyMaterial).LoadSecret(OutB, 0, OutL);
                                }
                                finally
                                {
                                    FKeyStorage[KeyIndex].KeyFormat = OldFormat;
                                }
                            }
                            catch (Exception)
                            {
                                object TempObj = PK;
                                FreeAndNil(ref TempObj);
                                PK = (TElPublicKeyMaterial)TempObj;
                                throw;
                            }
                            Owned = true;
                        }
                        else
                        {
                            PK = FKeyStorage[KeyIndex].Certificate.KeyMaterial;
                            Owned = false;
                        }
                        try
                        {
                            ECDSA = new TElECDSAPublicKeyCrypto(FCryptoProviderManager, (TElCustomCryptoProvider)null);
                            try
                            {
                                ECDSA.KeyMaterial = PK;
                                ECDSA.InputIsHash = true;
                                ECDSA.HashAlgorithm = HashAlg;
                                OutL = 0;
                                ECDSA.SignDetached(HashAll, 0, (HashAll == null) ? 0 : HashAll.Length, ref Result, 0, ref OutL);
                                SetLength(ref Result, OutL);
                                ECDSA.SignDetached(HashAll, 0, (HashAll == null) ? 0 : HashAll.Length, ref Result, 0, ref OutL);
                                int RLen, SLen;
                                RLen = 0;
                                SLen = 0;
                                ECDSA.DecodeSignature(Result, 0, OutL, ref R, 0, ref RLen, ref S, 0, ref SLen);
                                SetLength(ref R, RLen);
                                SetLength(ref S, SLen);
                                ECDSA.DecodeSignature(Result, 0, OutL, ref R, 0, ref RLen, ref S, 0, ref SLen);
                                SetLength(ref R, RLen);
                                SetLength(ref S, SLen);
                                // Unlike the DSA branch, r and s are only stripped of leading
                                // zeros and not padded. Each is written with WriteInt, so the
                                // encoded length depends on the values.
                                tmp = R;
                                R = TrimLeadingZeros(tmp);
                                ReleaseArray(ref tmp);
                                tmp = S;
                                S = TrimLeadingZeros(tmp);
                                ReleaseArray(ref tmp);
								
                                Result = SBConcatArrays(__Global.WriteInt(R), __Global.WriteInt(S));
								ReleaseArray(ref R);
                                ReleaseArray(ref S);
                            }
                            finally
                            {
                                object TempObj = ECDSA;
                                FreeAndNil(ref TempObj);
                                ECDSA = (TElECDSAPublicKeyCrypto)TempObj;
                            }
                        }
                        finally
                        {
                            if (Owned)
                            {
                                object TempObj = PK;
                                FreeAndNil(ref TempObj);
                                PK = (TElPublicKeyMaterial)TempObj;
                            }
                        }
                        // The signature name is SSH_ECDSA_ID followed by the curve's identifier
                        // from SSH2CurveIdentifierStrings. It is indexed by the same CurveID used
                        // for the key material.
                        R = SBConcatArrays(SSH_ECDSA_ID, BytesOfString(SBSSHConstants.__Global.SSH2CurveIdentifierStrings[FKeyStorage[KeyIndex].CurveID]));
                        P = SBSSHUtils.__Global.WriteString(R, false);
                        S = SBSSHUtils.__Global.WriteString(Result, false);

                        Result = SBConcatArrays(P, S);

						ReleaseArray(ref P);
						ReleaseArray(ref S);
                    }
                    else if (FKeyStorage[KeyIndex].Algorithm == /*EdDSA*/3)
                    {
                        // EdDSA key material is always built fresh from EdPrivate and EdPublic,
                        // whatever the key format, so it is always freed in the finally block
                        // below.
                        PK = new TElEdDSAKeyMaterial(FCryptoProviderManager, (TElCustomCryptoProvider)null);
                        try
                        {
                            // CurveID 12 selects the Ed25519 variant and SSH_ED25519_ID; CurveID
                            // 13 selects Ed448 and SSH_ED448_ID.
                            if (FKeyStorage[KeyIndex].CurveID == 12)
                            {
                                (PK as TElEdDSAKeyMaterial).Variant = TSBEdDSAAlgorithmVariant.edvEd25519;
                                R = (byte[])SSH_ED25519_ID;
                            }
                            else if (FKeyStorage[KeyIndex].CurveID == 13)
                            {
                                (PK as TElEdDSAKeyMaterial).Variant = TSBEdDSAAlgorithmVariant.edvEd448;
                                R = (byte[])SSH_ED448_ID;
                            }
							
                            (PK as TElEdDSAKeyMaterial).SecretShare = FKeyStorage[KeyIndex].EdPrivate;
                            (PK as TElEdDSAKeyMaterial).PublicShare = FKeyStorage[KeyIndex].EdPublic;
                            EdDSA = new TElEdDSAPublicKeyCrypto(FCryptoProviderManager, (TElCustomCryptoProvider)null);
                            try
                            {
                                EdDSA.KeyMaterial = PK;
                                EdDSA.HashAlgorithm = HashAlg;
                                OutL = 0;
                                // EdDSA signs aHash itself rather than HashAll, and InputIsHash is
                                // not set; HashAlg is still handed to the signer.
                                EdDSA.SignDetached(aHash, 0, (aHash == null) ? 0 : aHash.Length, ref Result, 0, ref OutL);
                                SetLength(ref Result, OutL);
                                EdDSA.SignDetached(aHash, 0, (aHash == null) ? 0 : aHash.Length, ref Result, 0, ref OutL);
                                SetLength(ref Result, OutL);
                            }
                            finally
                            {
                                object TempObj = EdDSA;
                                FreeAndNil(ref TempObj);
                                EdDSA = (TElEdDSAPublicKeyCrypto)TempObj;
                            }
                        }
                        finally
                        {
                            object TempObj = PK;
                            FreeAndNil(ref TempObj);
                            PK = (TElPublicKeyMaterial)TempObj;
                        }
                        P = SBSSHUtils.__Global.WriteString(R, false);
                        S = SBSSHUtils.__Global.WriteString(Result, false);

                        Result = SBConcatArrays(P, S);

                        ReleaseArray(ref P);
                        ReleaseArray(ref S);

                    }
                    // OutB holds the exported private-key bytes, and it is released after
                    // whichever built-in branch ran.
                    ReleaseArray(ref OutB);
                }
            }
            catch (Exception E)
            {
                // DefaultExceptionHandler decides whether the exception is rethrown. When it
                // returns false, the failure is swallowed and an empty signature is returned.
                if (DefaultExceptionHandler(E, InternalObjectID))
                    throw;
                Result = EmptyArray();
            }
            finally
            {
                // HashAll is released on every path, including the handler-signed path and the
                // exception path.
                ReleaseArray(ref HashAll);
            }
            return Result;
        }
        
        /// <summary>
        /// Builds the data that a hostbased user authentication signature covers and returns its
        /// SHA-1 digest. That data is the session id with a 4-byte length in front, then one buffer
        /// of request fields in wire order.
        /// </summary>
        protected internal byte[] SSH2CalculateUserauthHostHash(byte[] Service)
        {
            byte[] pktLen, userName, clientUserName, clientHostName;
            byte[][] tmpArr = null;
            TElHashFunction sha1;
            
            sha1 = new TElHashFunction(/*SHA1*/28929, (TElCPParameters)null, FCryptoProviderManager, (TElCustomCryptoProvider)null);
            try
            {
                // The session id is preceded by its length as a 32-bit value, so a 20-byte id
                // contributes 4 + 20 = 24 bytes. A null id contributes only the 4-byte length of
                // 0.
                pktLen = GetBytes32((uint)(FSSH2Params.SessionID != null ? FSSH2Params.SessionID.Length : 0));
                userName = EncodeString(FUserName);
                clientUserName = EncodeString(FClientUserName);
                // The client host name is converted with StrToDefEncoding, while both user names
                // go through EncodeString.
                clientHostName = SBStrUtils.__Global.StrToDefEncoding(FClientHostName);
                sha1.Update(pktLen, 0, 4);
                sha1.Update(FSSH2Params.SessionID, 0, (FSSH2Params.SessionID == null) ? 0 : FSSH2Params.SessionID.Length);
                ReleaseArray(ref pktLen);
                SetLength(ref tmpArr, 8);
                // The fields are, in order: message byte 50, user name, service, the hostbased
                // method name, algorithm name, key blob, client host name and client user name.
                tmpArr[0] = GetByteArrayFromByte((byte)/*SSH_MSG_USERAUTH_REQUEST*/50);
                tmpArr[1] = SBSSHUtils.__Global.WriteString(userName, false);
                tmpArr[2] = SBSSHUtils.__Global.WriteString(Service, false);
                tmpArr[3] = SBSSHUtils.__Global.WriteString((byte[])SSH_CONST_BUF_HOSTBASED, false);
                // The algorithm name and key blob are not wrapped with WriteString, unlike every
                // other field. They are appended exactly as stored in FSSH2UserauthAlgName and
                // FSSH2UserauthKeyBlob.
                tmpArr[4] = FSSH2UserauthAlgName;
                tmpArr[5] = FSSH2UserauthKeyBlob;
                tmpArr[6] = SBSSHUtils.__Global.WriteString(clientHostName, false);
                tmpArr[7] = SBSSHUtils.__Global.WriteString(clientUserName, false);
                // pktLen is reused to hold the joined request fields; the eight parts are released
                // only after they are joined.
                pktLen = SBUtils.__Global.SBConcatMultipleArrays(tmpArr);
                for (int i = 0; i <= 7; i++)
                    ReleaseArray(ref tmpArr[i]);
                ReleaseArray(ref userName);
                ReleaseArray(ref clientHostName);
                ReleaseArray(ref clientUserName);
                sha1.Update(pktLen, 0, (pktLen == null) ? 0 : pktLen.Length);
                ReleaseArray(ref pktLen);
                // The digest is taken before the finally block frees the hash object.
                return sha1.Finish();
            }
            finally
            {
                object TempObj = sha1;
                FreeAndNil(ref TempObj);
                sha1 = (TElHashFunction)TempObj;
            }
        }
        
        /// <summary>
        /// Sends a disconnect whose payload is the 32-bit reason code, then Desc written as a
        /// string, then an empty string in the language-tag slot.
        /// </summary>
        protected internal void SSH2SendDisconnect(int ReasonCode, Byte[] Desc)
        {
            if ((Dumper != null) && (!(Dumper.Level == TSBDumperDetailLevel.ddlNone)))
            {
                DoDebug("Executing SSH2SendDisconnect", 2);
                Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2SendDisconnect", SBStrUtils.__Global.IntToStr(ReasonCode));
            }
            // The message type goes at index 5 and the payload is copied from index 6. The length
            // handed to the transport counts the type byte plus the payload, so a 12-byte payload
            // sends 13.
            FOutBuffer[5] =/*SSH_MSG_DISCONNECT*/1;
            Byte[] Temp1 = GetBytes32((uint)ReasonCode);
            Byte[] Temp2 = SBSSHUtils.__Global.WriteString(Desc, false);
            Byte[] Temp3 = SBSSHUtils.__Global.WriteString(EmptyArray(), false);
            Byte[] Temp = SBConcatArrays(Temp1, Temp2, Temp3);
            ReleaseArray(ref Temp1);
            ReleaseArray(ref Temp2);
            ReleaseArray(ref Temp3);
            int Len;
            // A null Temp is treated as length 0, so only the type byte would be sent.
            Len = (Temp == null) ? 0 : Temp.Length;
            SBMove(Temp, 0, FOutBuffer, 6, Len);
            ReleaseArray(ref Temp);
            SSH2SendOnTransportLayer(1 + Len);
        }
        
        /// <summary>
        /// Sends a service accept whose only payload is Service written as a string. It uses the
        /// same layout as SSH2SendDisconnect: type byte at index 5, payload from index 6.
        /// </summary>
        protected internal void SSH2SendClientServiceAccept(Byte[] Service)
        {
            int Len;
            if ((Dumper != null) && (!(Dumper.Level == TSBDumperDetailLevel.ddlNone)))
            {
                DoDebug("Executing SSH2SendClientServiceAccept", 2);
                Dumper.WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2SendClientServiceAccept", "");
            }
            FOutBuffer[5] =/*SSH_MSG_SERVICE_ACCEPT*/6;
            Byte[] Temp = SBSSHUtils.__Global.WriteString(Service, false);
            //move data to our buffer
            Len = (Temp == null) ? 0 : Temp.Length;
            SBMove(Temp, 0, FOutBuffer, 6, Len);
            ReleaseArray(ref Temp);
            // The length again adds 1 for the type byte to the encoded service length.
            SSH2SendOnTransportLayer(1 + Len);
        }
    }
}
