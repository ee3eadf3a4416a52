/*
 * Signs and verifies DSA signatures for the built-in crypto provider, registered through a nested
 * singleton MetaClass that reports which algorithm IDs and OIDs it accepts. A caller runs
 * SignInit, SignUpdate, SignFinal or VerifyInit, VerifyUpdate, VerifyFinal in that order. The
 * update steps either feed a hash object created at init or, when FInputIsHash is set, append the
 * caller's bytes to FSpool as a ready digest. Signing works from the key's P, Q, G and X
 * properties or from an asynchronous computation token held by the key, then DER-encodes R and S
 * into the output. Verification decodes the stored signature and checks it against the key's
 * public values.
 */
using System;

using SBUtils;
using SBMath;
using SBPKIAsync;
using SBPKIPublicKey;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using SBCryptoProvBuiltInUtils;
using SBCryptoProvBuiltInHash;
using SBCryptoProvBuiltInRandom;
using SBStrUtils;
using SBDSA;
using SBConstants;

using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBConstants.__Global;
using static SBCryptoProv.__Global;
using static SBMath.__Global;
using static SBPKIAsync.__Global;
using static SBDSA.__Global;

namespace SBCryptoProvBuiltInPKI
{
    #region Class TElBuiltInDSAPublicKeyCrypto

    public class TElBuiltInDSAPublicKeyCrypto : TElBuiltInPublicKeyCrypto
    {
        // public
        // ---------------- public methods:
        public TElBuiltInDSAPublicKeyCrypto(byte[] OID) :
                base()
        {
            // The OID is stored before the check, so Destroy can still release it on an instance
            // whose constructor threw.
            FOID = OID;
            if (!MetaClass.Instance.IsAlgorithmSupported(OID))
                throw new EElBuiltInCryptoProviderError(88081, "Unsupported algorithm ({0})", OIDToStr(OID));
        }
        public TElBuiltInDSAPublicKeyCrypto(int Alg) :
                base()
        {
            // FOID starts empty and stays empty for an unsupported algorithm, which the content
            // comparison below turns into an exception.
            FOID = EmptyArray();
            if (MetaClass.Instance.IsAlgorithmSupported(Alg))
            {
                // The public-key OID lookup is tried first, and the signature-algorithm OID only
                // when that gives nothing; a signature-algorithm ID such as the DSA-with-SHA1 one
                // can then still resolve.
                FOID = GetOIDByPKAlgorithm(Alg);
                if (FOID == null || FOID.Length == 0)
                    FOID = GetOIDBySigAlgorithm(Alg);
            }
            if (CompareContent(FOID, EmptyArray()))
                throw new EElBuiltInCryptoProviderError(88081, "Unsupported algorithm ({0})", Alg);
        }
        /// <summary>
        /// Defaults to plain DSA, which ClassIsAlgorithmSupported accepts, so this constructor does
        /// not throw.
        /// </summary>
        public TElBuiltInDSAPublicKeyCrypto()
            : this(SB_OID_DSA) { }
        public override void Destroy()
        {
            ReleaseArray(ref FOID);
            ReleaseArray(ref FSpool);
            ReleaseArray(ref FSignature);
            // The hash object is only still alive here if a sign or verify run was started but
            // never reached its final step.
            if (FHashFunction != null)
            {
                object hashFunction = FHashFunction;
                FreeAndNil(ref hashFunction);
                FHashFunction = hashFunction as TElBuiltInHashFunction;
            }
            base.Destroy();
        }

        /// <summary>
        /// Callers learn the needed size by passing a SigSize that is too small, for example 0:
        /// nothing is copied into Sig, but SigSize comes back holding the encoded length for a
        /// second call.
        /// </summary>
        public void EncodeSignature(byte[] R, int RIndex, int RSize, byte[] S, int SIndex, int SSize, ref byte[] Sig, int SigIndex, ref int SigSize)
        {
            byte[] r = null, s = null, sig = null;

            try
            {
                r = Copy(R, RIndex, RSize);
                s = Copy(S, SIndex, SSize);
                SetLength(ref sig, SigSize);
                int curSigSize = SigSize;
                SBDSA.__Global.EncodeSignature(r, s, ref sig, ref curSigSize);

                // Copies only when the encoding fits the caller's stated room, so Sig is never
                // written past SigIndex + SigSize.
                if (curSigSize <= SigSize)
                    SBMove(sig, 0, Sig, SigIndex, curSigSize);

                // Reported in every case, so a too-small buffer still tells the caller the size it
                // needs.
                SigSize = curSigSize;
            }
            finally
            {
                ReleaseArray(ref r);
                ReleaseArray(ref s);
                ReleaseArray(ref sig);
            }
        }

        /// <summary>
        /// Works like EncodeSignature in reverse: R and S are filled only when both fit in the
        /// sizes given, and RSize and SSize always come back with the decoded lengths.
        /// </summary>
        public void DecodeSignature(byte[] Sig, int SigIndex, int SigSize, ref byte[] R, int RIndex, ref int RSize, ref byte[] S, int SIndex, ref int SSize)
        {
            byte[] r = null, s = null, sig = null;

            try
            {
                sig = Copy(Sig, SigIndex, SigSize);
                SetLength(ref r, RSize);
                SetLength(ref s, SSize);
                int curRSize = RSize;
                int curSSize = SSize;
                SBDSA.__Global.DecodeSignature(sig, ref r, ref curRSize, ref s, ref curSSize);

                // Both parts must fit. If only one fits, neither is copied, so the caller never
                // gets a half-filled pair.
                if (curRSize <= RSize && curSSize <= SSize)
                {
                    SBMove(r, 0, R, RIndex, curRSize);
                    SBMove(s, 0, S, SIndex, curSSize);
                }

                RSize = curRSize;
                SSize = curSSize;
            }
            finally
            {
                ReleaseArray(ref r);
                ReleaseArray(ref s);
                ReleaseArray(ref sig);
            }
        }

        /// <summary>
        /// Signing needs the secret X, so a key that has only public parts is rejected before any
        /// state is touched.
        /// </summary>
        public override void SignInit(bool Detached)
        {
            if (!FKeyMaterial.IsSecret)
                throw new EElBuiltInCryptoProviderError(88070, "Bad key material");

            /* Initializing internal variables */
            SetLength(ref FSpool, 0);

            // When the input is already a digest, no hash object is made and SignUpdate builds up
            // the bytes in FSpool instead.
            if (!this.FInputIsHash)
                this.FHashFunction = new TElBuiltInHashFunction(this.GetUsedHashFunction(), this.FHardwareCryptoUsePolicy, null, null);
        }

        public override void SignUpdate(byte[] Buffer, int Index, int Size)
        {
            // Appends the raw bytes unhashed. For example, a spool of 20 bytes plus Size 12 grows
            // to 32 bytes, and SignFinal uses the whole spool as the digest.
            if (FInputIsHash)
            {
                int VLen;
                VLen = (FSpool != null ? FSpool.Length : 0);
                SetLength(ref FSpool, (VLen + Size));
                SBMove(Buffer, Index, FSpool, VLen, Size);
            }
            else
                FHashFunction.Update(Buffer, Index, Size);
        }

        /// <summary>
        /// After a first successful call FFinished stays set, so later calls skip signing and only
        /// hand back FOutput again. A caller who got "Buffer too small" can retry with a larger
        /// buffer and gets the same signature.
        /// </summary>
        public override void SignFinal(ref byte[] Buffer, int StartIndex, ref int Size)
        {
            byte[] hash = null, R1 = null, S1 = null, sig = null, P = null, Q = null, G = null, X = null;
            try
            {

                if (!FFinished)
                {
                    TLInt t1, t2, t3;
                    int R1Size = 0;
                    int S1Size = 0;
                    if (FInputIsHash)
                    {
                        SetLength(ref hash, (FSpool != null ? FSpool.Length : 0));
                        SBMove(FSpool, 0, hash, 0, hash != null ? hash.Length : 0);
                    }
                    else
                    {
                        // The digest is taken once and the hash object is released at once.
                        // Passing through FreeAndNil and storing back what it leaves keeps the
                        // field in step with that release.
                        hash = FHashFunction.Finish();
                        object hashFunction = FHashFunction;
                        FreeAndNil(ref hashFunction);
                        FHashFunction = hashFunction as TElBuiltInHashFunction;
                    }

                    // The direct path runs when the key is not a built-in DSA key or holds no
                    // precomputed token, and takes every domain value from the key's properties.
                    if (!(FKeyMaterial is TElBuiltInDSACryptoKey) || (FKeyMaterial as TElBuiltInDSACryptoKey).FToken == null)
                    {
                        P = FKeyMaterial.GetKeyProp(SB_KEYPROP_DSA_P);
                        Q = FKeyMaterial.GetKeyProp(SB_KEYPROP_DSA_Q);
                        G = FKeyMaterial.GetKeyProp(SB_KEYPROP_DSA_G);
                        X = FKeyMaterial.GetKeyProp(SB_KEYPROP_DSA_X);
                        // This first call goes out with zero sizes and no output arrays. It is
                        // used only for the R1Size and S1Size it writes back, which size the
                        // arrays for the real call below.
                        SignEx(hash, hash != null ? hash.Length : 0,
                            P, P != null ? P.Length : 0,
                            Q, Q != null ? Q.Length : 0,
                            G, G != null ? G.Length : 0,
                            X, X != null ? X.Length : 0,
                            ref R1, ref R1Size, ref S1, ref S1Size);
                        SetLength(ref R1, R1Size);
                        SetLength(ref S1, S1Size);
                        // Only this second call's result is checked; a false here means the
                        // signature could not be made into the buffers sized above.
                        if (!SignEx(hash, hash != null ? hash.Length : 0,
                            P, P != null ? P.Length : 0,
                            Q, Q != null ? Q.Length : 0,
                            G, G != null ? G.Length : 0,
                            X, X != null ? X.Length : 0,
                            ref R1, ref R1Size, ref S1, ref S1Size))
                            throw new EElBuiltInCryptoProviderError("Signing failed");
                    }
                    else
                        try
                        {
                            // The token path finishes a signing computation that the key's token
                            // already began, so only X and the digest are passed here.
                            LCreate(out t1);
                            LCreate(out t2);
                            LCreate(out t3);
                            {
                                try
                                {
                                    X = FKeyMaterial.GetKeyProp(SB_KEYPROP_DSA_X);
                                    PointerToLInt(ref t1, X, 0, X != null ? X.Length : 0);
                                    GetGlobalAsyncCalculator().EndDSASigning((FKeyMaterial as TElBuiltInDSACryptoKey).FToken, t1, hash, 0, hash != null ? hash.Length : 0, t2, t3);
                                    // Each unit of an LInt's Length is taken as four bytes to size
                                    // the output arrays, and LIntToPointer then updates the sizes
                                    // with the bytes it actually wrote.
                                    R1Size = t2.Length * 4;
                                    S1Size = t3.Length * 4;
                                    SetLength(ref R1, R1Size);
                                    SetLength(ref S1, S1Size);
                                    LIntToPointer(t2, ref R1, 0, ref R1Size);
                                    LIntToPointer(t3, ref S1, 0, ref S1Size);
                                }
                                finally
                                {
                                    LDestroy(ref t1);
                                    LDestroy(ref t2);
                                    LDestroy(ref t3);
                                }
                            }
                        }
                        finally
                        {
                            TElBuiltInDSACryptoKey dsaKey = FKeyMaterial as TElBuiltInDSACryptoKey;
                            // The token is released only when the key is marked to release it, and
                            // in a finally block so this happens even if EndDSASigning throws.
                            if (dsaKey.FReleaseToken)
                            {
                                object token = dsaKey.FToken;
                                FreeAndNil(ref token);
                                dsaKey.FToken = token as TElPublicKeyComputationToken;
                            }
                        }

                    // The same two-pass pattern as SignEx: the call with zero size finds the
                    // encoded length, and the checked call writes the encoding.
                    int sigSize = 0;
                    SBDSA.__Global.EncodeSignature(R1, S1, ref sig, ref sigSize);
                    SetLength(ref sig, sigSize);
                    if (!SBDSA.__Global.EncodeSignature(R1, S1, ref sig, ref sigSize))
                        throw new EElBuiltInCryptoProviderError("Signing failed");
                    WriteToOutput(sig, 0, sigSize);

                    FFinished = true;
                }
                // With stream output WriteToOutput has already sent the signature, so only buffer
                // mode copies FOutput back to the caller.
                if (!FOutputIsStream)
                {
                    // A null Buffer is a size query: Size gets the signature length and nothing is
                    // copied.
                    if (Buffer == null)
                        Size = FOutput != null ? FOutput.Length : 0;
                    else if (Size >= (FOutput != null ? FOutput.Length : 0))
                    {
                        Size = FOutput != null ? FOutput.Length : 0;
                        SBMove(FOutput, 0, Buffer, StartIndex, Size);
                    }
                    else
                        throw new EElBuiltInCryptoProviderError(88080, "Buffer too small");
                }
            }
            finally
            {
                ReleaseArray(ref hash);
                ReleaseArray(ref R1);
                ReleaseArray(ref S1);
                ReleaseArray(ref sig);
                ReleaseArray(ref P);
                ReleaseArray(ref Q);
                ReleaseArray(ref G);
                ReleaseArray(ref X);
            }
        }

        /// <summary>
        /// The signature has to be supplied here, before any data, because VerifyFinal reads it
        /// only from FSignature.
        /// </summary>
        public override void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize)
        {
            byte[] tempSig = null;

            if (!FKeyMaterial.IsPublic)
                throw new EElBuiltInCryptoProviderError(88070, "Bad key material");

            try
            {
                /* Initializing internal variables */
                SetLength(ref FSpool, 0);

                /* Preparing necessary structures */
                SetLength(ref tempSig, SigSize);
                // The bytes pass through tempSig into FSignature, so the stored signature is a
                // private copy and does not change if the caller reuses its buffer afterwards.
                SBMove(Signature, Index, tempSig, 0, SigSize);

                int curSigSize = SigSize;
                SetLength(ref FSignature, curSigSize);
                SBMove(tempSig, 0, FSignature, 0, curSigSize);

                if (!FInputIsHash)
                    this.FHashFunction = new TElBuiltInHashFunction(this.GetUsedHashFunction(), FHardwareCryptoUsePolicy, null, null);
            }
            finally
            {
                ReleaseArray(ref tempSig);
            }
        }

        /// <summary>
        /// Mirrors SignUpdate. In digest mode the bytes pile up in FSpool, otherwise they go to the
        /// hash object made in VerifyInit.
        /// </summary>
        public override void VerifyUpdate(byte[] Buffer, int Index, int Size)
        {
            if (FInputIsHash)
            {
                int VLen;
                VLen = (FSpool != null ? FSpool.Length : 0);
                SetLength(ref FSpool, (VLen + Size));
                SBMove(Buffer, Index, FSpool, VLen, Size);
            }
            else
                FHashFunction.Update(Buffer, Index, Size);
        }

        /// <summary>
        /// Returns 0 when the signature checks out and 1 for every failure found here, including an
        /// empty or undecodable signature. It only throws for key material that has no public part.
        /// </summary>
        public override int VerifyFinal()
        {
            byte[] P = null, G = null, Y = null,
                hash = null, R = null, S = null, signature = null;
            int RSize, SSize;
            byte[] currentKey = null;

            if (!FKeyMaterial.IsPublic)
                throw new EElBuiltInCryptoProviderError(88070, "Bad key material");
            try
            {
                // currentKey holds the message digest that is checked, taken from the hash object
                // or from the accumulated spool.
                if (!FInputIsHash)
                {
                    currentKey = FHashFunction.Finish();
                    object hashFunction = FHashFunction;
                    FreeAndNil(ref hashFunction);
                    FHashFunction = hashFunction as TElBuiltInHashFunction;
                }
                else
                {
                    SetLength(ref currentKey, (FSpool != null ? FSpool.Length : 0));
                    SBMove(FSpool, 0, currentKey, 0, FSpool != null ? FSpool.Length : 0);
                    SetLength(ref FSpool, 0);
                }

                // A verify run with no stored signature bytes ends as a failed check, not an
                // exception.
                if ((FSignature != null ? FSignature.Length : 0) <= 0)
                    return 1;

                // Another two-pass decode: the call with zero sizes finds the lengths, and here
                // signature receives the decoded R part and hash receives the decoded S part.
                RSize = 0;
                SSize = 0;

                /* Making raw R and S */
                SBDSA.__Global.DecodeSignature(FSignature, ref signature, ref RSize, ref hash, ref SSize);
                // Zero lengths from the sizing pass mean the stored bytes could not be parsed,
                // which is reported as a failed check.
                if (RSize <= 0 || SSize <= 0)
                    return 1;

                SetLength(ref signature, RSize);
                SetLength(ref hash, SSize);

                if (!SBDSA.__Global.DecodeSignature(FSignature, ref signature, ref RSize, ref hash, ref SSize))
                    return 1;

                // Trimmed again to the lengths the real decode reported, so the validator sees no
                // extra bytes at the end.
                SetLength(ref signature, RSize);
                SetLength(ref hash, SSize);

                // The values passed to ValidateSignature are P, the Q property held in G, the G
                // property held in R, and Y, followed by the decoded R and S.
                P = FKeyMaterial.GetKeyProp(SB_KEYPROP_DSA_P);
                G = FKeyMaterial.GetKeyProp(SB_KEYPROP_DSA_Q);
                R = FKeyMaterial.GetKeyProp(SB_KEYPROP_DSA_G);
                Y = FKeyMaterial.GetKeyProp(SB_KEYPROP_DSA_Y);

                if (SBDSA.__Global.ValidateSignature(currentKey, P, G, R, Y, signature, hash))
                    return 0;
                else
                    return 1;
            }
            finally
            {
                ReleaseArray(ref signature);
                ReleaseArray(ref hash);
                ReleaseArray(ref currentKey);
                ReleaseArray(ref P);
                ReleaseArray(ref G);
                ReleaseArray(ref R);
                ReleaseArray(ref Y);
            }
        }

        // ---------------- public properties:
        public override TElBuiltInPublicKeyCrypto.MetaClass GetMetaClass() { return MetaClass.Instance; }

        // protected
        // ---------------- protected fields:
        protected internal byte[] FOID, FSpool;
        /// <summary>
        /// Stays null in digest-input mode and between runs; only the init methods create it.
        /// </summary>
        protected internal TElBuiltInHashFunction FHashFunction;
        /// <summary>
        /// Holds the encoded signature from VerifyInit until VerifyFinal decodes it.
        /// </summary>
        protected internal byte[] FSignature;

        // ---------------- protected methods:
        protected internal int GetUsedHashFunction()
        {
            int result;

            if (FKeyMaterial != null)
            {
                // The hash comes from the key's hash-algorithm OID property, which defaults to an
                // empty array when absent.
                byte[] oid = FKeyMaterial.GetKeyProp(SB_KEYPROP_HASH_ALGORITHM, SBUtils.__Global.EmptyArray());
                result = GetHashAlgorithmByOID(oid);

                // An OID that maps to no known algorithm, the empty default included, falls back
                // to the fixed constant 28929, so a key with no hash set still gets a hash
                // function.
                if (result == SB_ALGORITHM_UNKNOWN)
                    return 28929;
                else
                    return result;
            }

            else
                return SB_ALGORITHM_UNKNOWN;
        }

        protected internal override bool GetSupportsEncryption()
        {
            // Always false: this class only signs and verifies.
            bool result = false;
            return result;
        }

        protected internal override bool GetSupportsSigning()
        {
            bool result = true;
            return result;
        }

        protected internal override void SetKeyMaterial(TElCustomCryptoKey Material)
        {
            // Only key material whose Algorithm equals 29698 is accepted; anything else throws
            // before FKeyMaterial is replaced.
            if (Material.Algorithm != 29698)
                throw new EElBuiltInCryptoProviderError(88070, "Bad key material");

            FKeyMaterial = Material;
            return;
        }
        protected internal static bool IsAlgorithmSupported(int Alg)
        {
            return MetaClass.Instance.IsAlgorithmSupported(Alg);
        }
        protected internal static bool IsAlgorithmSupported(byte[] OID)
        {
            return MetaClass.Instance.IsAlgorithmSupported(OID);
        }
        protected internal static string GetName()
        {
            return MetaClass.Instance.GetName();
        }
        protected internal static string GetDescription()
        {
            return MetaClass.Instance.GetDescription();
        }

        /// <summary>
        /// Only passes the data to the base class, which collects FOutput in buffer mode.
        /// </summary>
        protected internal override void WriteToOutput(byte[] Buffer, int Index, int Size)
        { // override;
            base.WriteToOutput(Buffer, Index, Size);
        }

        protected internal override void Reset()
        { // override;
            // After the base reset the class goes back to hashing its input; digest mode must be
            // turned on again after each reset.
            base.Reset();
            FInputIsHash = false;
        }

        protected internal static bool ClassIsAlgorithmSupported(TElBuiltInPublicKeyCrypto.MetaClass Meta, int Alg)
        {
            // Exactly two algorithm IDs are accepted, plain DSA and DSA with SHA1, and the
            // constructors and MetaClass.IsAlgorithmSupported all check against them.
            return (Alg == SB_CERT_ALGORITHM_ID_DSA) || (Alg == SB_CERT_ALGORITHM_ID_DSA_SHA1);
        }

        protected internal static bool ClassIsAlgorithmSupported(TElBuiltInPublicKeyCrypto.MetaClass Meta, byte[] OID)
        {
            // These are the OID forms of the same two algorithms, compared byte for byte.
            return CompareContent(OID, SB_OID_DSA) || CompareContent(OID, SB_OID_DSA_SHA1);
        }

        protected internal static string ClassGetName(TElBuiltInPublicKeyCrypto.MetaClass Meta)
        {
            return "DSA";
        }

        protected internal static string ClassGetDescription(TElBuiltInPublicKeyCrypto.MetaClass Meta)
        {
            return "Implements DSA signing functionality";
        }

        public class MetaClass : TElBuiltInPublicKeyCrypto.MetaClass
        {
            /// <summary>
            /// The static instance is what the constructors and static helpers check against, so
            /// they all share the same support rules.
            /// </summary>
            public static readonly MetaClass Instance = new MetaClass();
            protected MetaClass() { }
            public override Type ActualType() { return typeof(TElBuiltInDSAPublicKeyCrypto); }
            protected internal override bool IsAlgorithmSupported(int Alg) { return ClassIsAlgorithmSupported(this, Alg); }
            protected internal override bool IsAlgorithmSupported(byte[] OID) { return ClassIsAlgorithmSupported(this, OID); }
            protected internal override string GetName() { return ClassGetName(this); }
            protected internal override string GetDescription() { return ClassGetDescription(this); }
            public override Object @new(byte[] OID) { return new TElBuiltInDSAPublicKeyCrypto(OID); }
            public override Object @new(int Alg) { return new TElBuiltInDSAPublicKeyCrypto(Alg); }
            public override Object @new() { return new TElBuiltInDSAPublicKeyCrypto(); }
        }


    }


    #endregion Class TElBuiltInDSAPublicKeyCrypto
}
