/*
 * Signs and verifies data with ECDSA, using curve parameters read from the attached key material.
 * A session runs SignInit or VerifyInit, then any number of Update calls, then SignFinal or
 * VerifyFinal. Input is either fed to a hash object chosen by GetUsedHashFunction or, when
 * FInputIsHash is set, collected unchanged in FSpool as a finished hash. SignFinal calls
 * SBECDSA.SignEx and emits either the SBDSA encoding of (r, s) or, in plain mode, fixed-width r
 * followed by s. VerifyFinal takes that format apart again using the signature stored by
 * VerifyInit, and the nested MetaClass singleton answers the static capability queries and builds
 * instances.
 */
namespace SBCryptoProvBuiltInPKI
{
    using System;
    

    public class TElBuiltInECDSAPublicKeyCrypto : TElBuiltInPublicKeyCrypto {
    
    /// <summary>
    /// Copy of the OID passed to the OID constructor, emptied by Reset. GetUsedHashFunction
    /// consults it only while FHashAlgorithm still holds 32767.
    /// </summary>
    protected internal byte[] FOID;
    
    /// <summary>
    /// Explicit hash algorithm code. Reset sets it to 32767, which makes GetUsedHashFunction fall
    /// back to the OID mapping.
    /// </summary>
    protected internal int FHashAlgorithm;
    
    /// <summary>
    /// Accumulates the raw input when FInputIsHash is set; SignInit and VerifyInit truncate it to
    /// zero length.
    /// </summary>
    protected internal byte[] FSpool;
    
    /// <summary>
    /// Hash object created by SignInit or VerifyInit when input is not pre-hashed, and freed by the
    /// matching Final method once its digest is taken.
    /// </summary>
    protected internal SBCryptoProvBuiltInHash.TElBuiltInHashFunction FHashFunction;
    
    /// <summary>
    /// Signature bytes copied in by VerifyInit, so the caller's buffer may change before
    /// VerifyFinal runs.
    /// </summary>
    protected internal byte[] FSignature;
    
    /// <summary>
    /// Chooses the plain r-then-s signature layout; it is passed to SBECDSA as Plain = 1 or 0.
    /// </summary>
    protected internal bool FPlainECDSA;
    
    /// <summary>
    /// Resolves the hash algorithm code: a non-32767 FHashAlgorithm wins outright; otherwise each
    /// known OID maps to a fixed code, and any unknown or empty OID leaves the result at 32767.
    /// </summary>
    protected internal int GetUsedHashFunction(){
        int Result = 0;
        int Bits = 0;
        Result = 32767;
        if (FHashAlgorithm != 32767)
        {
            Result = FHashAlgorithm;
        }
        else if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_SHA1))
        {
            Result = 28929;
        }
        else if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_SHA224))
        {
            Result = 28935;
        }
        else if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_SHA256))
        {
            Result = 28932;
        }
        else if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_SHA384))
        {
            Result = 28933;
        }
        else if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_SHA512))
        {
            Result = 28934;
        }
        else if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_RECOMMENDED))
        {
            // The recommended OID derives the hash from key size, so without key material there is
            // nothing to measure and 32767 is returned.
            if (FKeyMaterial == null)
            {
                Result = 32767;
                return Result;
            }
            
            // Thresholds pick the first bound the key size fits under, e.g. a 256-bit key skips
            // the 160 and 224 branches and yields 28932, while a 521-bit key passes every bound
            // and yields 32767.
            Bits = (FKeyMaterial as TElBuiltInECCryptoKey).Bits;
            if (Bits <= 160)
            {
                Result = 28929;
            }
            else if (Bits <= 224)
            {
                Result = 28935;
            }
            else if (Bits <= 256)
            {
                Result = 28932;
            }
            else if (Bits <= 384)
            {
                Result = 28933;
            }
            else if (Bits <= 512)
            {
                Result = 28934;
            }
            else
            {
                Result = 32767;
            }
            
        }
        else if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA1))
        {
            Result = 28929;
        }
        else if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA224))
        {
            Result = 28935;
        }
        else if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA256))
        {
            Result = 28932;
        }
        else if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA384))
        {
            Result = 28933;
        }
        else if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA512))
        {
            Result = 28934;
        }
        else if (SBUtils.__Global.CompareContent(FOID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_RIPEMD160))
        {
            Result = 28937;
        }
        
        return Result;
    }
    
    protected internal override bool GetSupportsEncryption(){
        bool Result = false;
        Result = false;
        return Result;
    }
    
    protected internal override bool GetSupportsSigning(){
        bool Result = false;
        Result = true;
        return Result;
    }
    
    /// <summary>
    /// Accepts only key material whose Algorithm is 29701, 29702 or 29705, throwing 88070 for
    /// anything else; the reference itself is stored, so later changes to the key object are seen
    /// here.
    /// </summary>
    protected internal override void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material){
        if (((Material.Algorithm != 29701) && (Material.Algorithm != 29702)) && (Material.Algorithm != 29705))
        {
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
        }
        
        FKeyMaterial = Material;
    }
    
    /// <summary>
    /// Static capability queries forward to the Do* helpers with the MetaClass singleton, the same
    /// path the MetaClass overrides use.
    /// </summary>
    protected internal static bool IsAlgorithmSupported(int Alg){
        return DoIsAlgorithmSupported(TElBuiltInECDSAPublicKeyCrypto.MetaClass.Instance, Alg);
    }
    
    protected internal static bool IsAlgorithmSupported(byte[] OID){
        return DoIsAlgorithmSupported(TElBuiltInECDSAPublicKeyCrypto.MetaClass.Instance, OID);
    }
    
    protected internal static string GetName(){
        return DoGetName(TElBuiltInECDSAPublicKeyCrypto.MetaClass.Instance);
    }
    
    protected internal static string GetDescription(){
        return DoGetDescription(TElBuiltInECDSAPublicKeyCrypto.MetaClass.Instance);
    }
    
    /// <summary>
    /// Pure pass-through to the base output handling; SignFinal sends the finished signature
    /// through here.
    /// </summary>
    protected internal override void WriteToOutput(byte[] Buffer, int Index, int Size){
        base.WriteToOutput(Buffer, Index, Size);
    }
    
    /// <summary>
    /// Restores session defaults: FHashAlgorithm back to 32767, OID emptied, pre-hashed mode off,
    /// and any live hash object freed. FPlainECDSA is left alone, so the constructors clear it
    /// themselves after calling Reset.
    /// </summary>
    protected internal override void Reset(){
        base.Reset();
        FHashAlgorithm = 32767;
        FOID = SBUtils.__Global.EmptyArray();
        FInputIsHash = false;
        if (FHashFunction != null) {
            object TempObj = FHashFunction;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FHashFunction = ((SBCryptoProvBuiltInHash.TElBuiltInHashFunction) (TempObj));
        }
        
    }
    
    /// <summary>
    /// Reset runs first, so the OID copy set afterwards is not wiped. The OID is cloned, so later
    /// edits to the caller's array have no effect. An OID outside the supported list throws 88081
    /// with the OID shown as text.
    /// </summary>
    public TElBuiltInECDSAPublicKeyCrypto(byte[] OID) {
        Reset();
        FOID = SBUtils.__Global.CloneArray(OID);
        FPlainECDSA = false;
        if (!TElBuiltInECDSAPublicKeyCrypto.MetaClass.Instance.IsAlgorithmSupported(OID))
        {
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(OID));
        }
        
    }
    
    /// <summary>
    /// Only 29702 passes the support check. FHashAlgorithm is set to 28929 so GetUsedHashFunction
    /// never reaches the OID branches, which would find only the empty OID left by Reset.
    /// </summary>
    public TElBuiltInECDSAPublicKeyCrypto(int Alg) {
        Reset();
        FHashAlgorithm = 28929;
        FPlainECDSA = false;
        if (!TElBuiltInECDSAPublicKeyCrypto.MetaClass.Instance.IsAlgorithmSupported(Alg))
        {
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88081, "Unsupported algorithm ({0})", Alg);
        }
        
    }
    
    /// <summary>
    /// Parameterless form builds the same object as passing 29702.
    /// </summary>
    public TElBuiltInECDSAPublicKeyCrypto() : 
            this(29702) {
    }
    
    /// <summary>
    /// Releases the owned arrays and any hash object still held before handing off to the base
    /// destructor.
    /// </summary>
    public override void Destroy(){
        SBUtils.__Global.ReleaseArray(ref FOID);
        SBUtils.__Global.ReleaseArray(ref FSpool);
        SBUtils.__Global.ReleaseArray(ref FSignature);
        if (FHashFunction != null) {
            object TempObj = FHashFunction;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FHashFunction = ((SBCryptoProvBuiltInHash.TElBuiltInHashFunction) (TempObj));
        }
        
        base.Destroy();
    }
    
    /// <summary>
    /// Wraps SBDSA.EncodeSignature on copies of the given slices. SigSize is both the capacity of
    /// Sig on input and the reported length on output. Bytes are copied only when the reported
    /// length fits, so a call with SigSize 0 acts as a size query, as SignFinal uses it.
    /// </summary>
    public void EncodeSignature(byte[] R, int RIndex, int RSize, byte[] S, int SIndex, int SSize, ref byte[] Sig, int SigIndex, ref int SigSize){
        byte[] r = default;
        byte[] s = default;
        byte[] sig = null;
        try {
            r = SBStrUtils.__Global.Copy(R, RIndex, RSize);
            s = SBStrUtils.__Global.Copy(S, SIndex, SSize);
            SBUtils.__Global.SetLength(ref sig, SigSize);
            int len = SigSize;
            SBDSA.__Global.EncodeSignature(r, s, ref sig, ref len);
            // When the reported length exceeds the capacity, Sig is left untouched and only
            // SigSize changes.
            if (len <= SigSize)
            {
                SBUtils.__Global.SBMove(sig, 0, Sig, SigIndex, len);
            }
            
            SigSize = len;
        }
        finally {
            SBUtils.__Global.ReleaseArray(ref r);
            SBUtils.__Global.ReleaseArray(ref s);
            SBUtils.__Global.ReleaseArray(ref sig);
        }
    }
    
    /// <summary>
    /// Mirror of EncodeSignature. RSize and SSize give the capacities of R and S and come back as
    /// the lengths SBDSA reports. R and S are written only when both fit, so a call with zero sizes
    /// reports the needed lengths without writing anything.
    /// </summary>
    public void DecodeSignature(byte[] Sig, int SigIndex, int SigSize, ref byte[] R, int RIndex, ref int RSize, ref byte[] S, int SIndex, ref int SSize){
        byte[] r = null;
        byte[] s = null;
        byte[] sig = default;
        try {
            sig = SBStrUtils.__Global.Copy(Sig, SigIndex, SigSize);
            SBUtils.__Global.SetLength(ref r, RSize);
            SBUtils.__Global.SetLength(ref s, SSize);
            int rlen = RSize;
            int slen = SSize;
            SBDSA.__Global.DecodeSignature(sig, ref r, ref rlen, ref s, ref slen);
            if ((rlen <= RSize) && (slen <= SSize))
            {
                SBUtils.__Global.SBMove(r, 0, R, RIndex, rlen);
                SBUtils.__Global.SBMove(s, 0, S, SIndex, slen);
            }
            
            RSize = rlen;
            SSize = slen;
        }
        finally {
            SBUtils.__Global.ReleaseArray(ref r);
            SBUtils.__Global.ReleaseArray(ref s);
            SBUtils.__Global.ReleaseArray(ref sig);
        }
    }
    
    /// <summary>
    /// Signing needs secret key material; a missing or public-only key throws 88070 before any
    /// state changes.
    /// </summary>
    public override void SignInit(bool Detached){
        TElBuiltInECDSAPublicKeyCrypto __self = this;
        if ((FKeyMaterial == null) || !FKeyMaterial.IsSecret)
        {
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
        }
        
        // Any spooled input from an earlier session is discarded here.
        SBUtils.__Global.SetLength(ref FSpool, 0);
        if (!FInputIsHash)
        {
            // The hash algorithm is fixed at this point, so changing HashAlgorithm after SignInit
            // has no effect until the next init.
            FHashFunction = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(__self.GetUsedHashFunction(), FHardwareCryptoUsePolicy, (SBCryptoProv.TElCPParameters) null, (SBCryptoProv.TElCustomCryptoKey) null);
        }
        
    }
    
    /// <summary>
    /// In pre-hashed mode each call appends to FSpool, e.g. updates of 20 and 12 bytes leave 32
    /// bytes; otherwise data streams into the hash object created by SignInit.
    /// </summary>
    public override void SignUpdate(byte[] Buffer, int Index, int Size){
        int offset = 0;
        if (FInputIsHash)
        {
            offset = ((FSpool == null)) ? (0) : ((FSpool.Length));
            SBUtils.__Global.SetLength(ref FSpool, offset + Size);
            SBUtils.__Global.SBMove(Buffer, Index, FSpool, offset, Size);
        }
        else
        {
            FHashFunction.Update(Buffer, Index, Size);
        }
        
    }
    
    /// <summary>
    /// Computes the signature once, then copies it out. Buffer == null only reports the size, so
    /// callers normally call twice: first with null to learn Size, then with a large enough buffer.
    /// FFinished stops the second call from signing again.
    /// </summary>
    public override void SignFinal(ref byte[] Buffer, int StartIndex, ref int Size){
        TElBuiltInECDSAPublicKeyCrypto __self = this;
        byte[] FHash = null;
        int RLen = 0;
        int SLen = 0;
        int SigLen = 0;
        byte[] R = null;
        byte[] S = null;
        byte[] Sig = null;
        byte[] D = null;
        byte[] A = null;
        byte[] B = null;
        byte[] Gx = null;
        byte[] Gy = null;
        byte[] N = null;
        byte[] P = null;
        try {
            // On a repeat call the signing block is skipped and only the output copy below runs.
            if (!FFinished)
            {
                int _IntegerProp_ = 0;
                int _IntegerProp_1 = 0;
                int Plain = 0;
                if (FInputIsHash)
                {
                    SBUtils.__Global.SetLength(ref FHash, (FSpool == null) ? ( 0 ) : ( FSpool.Length ));
                    SBUtils.__Global.SBMove(FSpool, 0, FHash, 0, (FHash == null) ? ( 0 ) : ( FHash.Length ));
                }
                else
                {
                    // The hash object is freed right after its digest is taken, so a later
                    // SignFinal cannot reuse it.
                    FHash = FHashFunction.Finish();
                    object TempObj = FHashFunction;
                    SBUtils.__Global.FreeAndNil(ref TempObj);
                    FHashFunction = ((SBCryptoProvBuiltInHash.TElBuiltInHashFunction) (TempObj));
                }
                
                N = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_N, null);
                P = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_P, null);
                D = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_D, null);
                A = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_A, null);
                B = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_B, null);
                Gx = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_X, null);
                Gy = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Y, null);
                // The field parameters are read as integers from their key properties, defaulting
                // to 0 when absent.
                _IntegerProp_ = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT, null), 0);
                _IntegerProp_1 = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE_INT, null), 0);
                if (FPlainECDSA)
                {
                    Plain = 1;
                }
                else
                {
                    Plain = 0;
                }
                
                // Every curve parameter and the private scalar D must be present and non-empty; a
                // missing one throws 88070 instead of letting SignEx run on partial data.
                if (((N == null) || (N.Length == 0)) ||
                    ((D == null) || (D.Length == 0)) ||
                    ((A == null) || (A.Length == 0)) ||
                    ((B == null) || (B.Length == 0)) ||
                    ((Gx == null) || (Gx.Length == 0)) ||
                    ((Gy == null) || (Gy.Length == 0)) ||
                    ((P == null) || (P.Length == 0)))
                {
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
                }
                
                // First SignEx pass with zero lengths only reports the sizes of r and s; zero for
                // either means failure. The second pass runs on buffers of those sizes and must
                // return true.
                RLen = 0;
                SLen = 0;
                SBECDSA.__Global.SignEx(FHash, D, A, B, Gx, Gy, N, P, _IntegerProp_1, _IntegerProp_, Plain, ref R, ref RLen, ref S, ref SLen);
                if ((RLen == 0) || (SLen == 0))
                {
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Signing failed");
                }
                
                SBUtils.__Global.SetLength(ref R, RLen);
                SBUtils.__Global.SetLength(ref S, SLen);
                if (!SBECDSA.__Global.SignEx(FHash, D, A, B, Gx, Gy, N, P, _IntegerProp_1, _IntegerProp_, Plain, ref R, ref RLen, ref S, ref SLen))
                {
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Signing failed");
                }
                
                // Plain output pads r and s with leading zero bytes to the byte length of N and
                // concatenates them. For example, with a 32-byte N and a 31-byte r, one zero byte
                // is prefixed and Sig becomes 64 bytes.
                if (FPlainECDSA)
                {
                    int PSlen = (N == null) ? ( 0 ) : ( N.Length );
                    SBUtils.__Global.SetLength(ref R, RLen);
                    SBUtils.__Global.SetLength(ref S, SLen);
                    if (RLen < PSlen)
                    {
                        R = SBUtils.__Global.PrefixByteArray(R, PSlen - RLen, 0);
                        RLen = (R == null) ? ( 0 ) : ( R.Length );
                    }
                    
                    if (SLen < PSlen)
                    {
                        S = SBUtils.__Global.PrefixByteArray(S, PSlen - SLen, 0);
                        SLen = (S == null) ? ( 0 ) : ( S.Length );
                    }
                    
                    SigLen = RLen + SLen;
                    SBUtils.__Global.SetLength(ref Sig, SigLen);
                    SBUtils.__Global.SBMove(R, 0, Sig, 0, RLen);
                    SBUtils.__Global.SBMove(S, 0, Sig, RLen, SLen);
                }
                else
                {
                    // Same size-query pattern as SignEx: the first EncodeSignature call with
                    // SigLen 0 learns the length, and the second fills the buffer of that length.
                    SigLen = 0;
                    __self.EncodeSignature(R, 0, RLen, S, 0, SLen, ref Sig, 0, ref SigLen);
                    SBUtils.__Global.SetLength(ref Sig, SigLen);
                    __self.EncodeSignature(R, 0, RLen, S, 0, SLen, ref Sig, 0, ref SigLen);
                }
                
                if (SigLen == 0)
                {
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError("Signing failed");
                }
                
                // FFinished is set only after output has been written, so an exception during
                // signing lets a retry sign from scratch.
                WriteToOutput(Sig, 0, SigLen);
                FFinished = true;
            }
            
            // Stream output needs no copy here. Otherwise a non-null Buffer must have Size at
            // least the output length, or 88080 is thrown, and on success Size becomes the exact
            // length copied.
            if (!FOutputIsStream)
            {
                if (Buffer == null)
                {
                    Size = ((FOutput == null)) ? (0) : ((FOutput.Length));
                }
                else if (Size >= ((FOutput == null) ? ( 0 ) : ( FOutput.Length )))
                {
                    Size = ((FOutput == null)) ? (0) : ((FOutput.Length));
                    SBUtils.__Global.SBMove(FOutput, 0, Buffer, StartIndex, Size);
                }
                else
                {
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
                }
                
            }
            
        }
        finally {
            SBUtils.__Global.ReleaseArray(ref R);
            SBUtils.__Global.ReleaseArray(ref S);
            SBUtils.__Global.ReleaseArray(ref Sig);
            SBUtils.__Global.ReleaseArray(ref N);
            SBUtils.__Global.ReleaseArray(ref D);
            SBUtils.__Global.ReleaseArray(ref A);
            SBUtils.__Global.ReleaseArray(ref B);
            SBUtils.__Global.ReleaseArray(ref P);
            SBUtils.__Global.ReleaseArray(ref Gx);
            SBUtils.__Global.ReleaseArray(ref Gy);
        }
    }
    
    /// <summary>
    /// Verification needs public key material; the signature is copied into FSignature now and only
    /// parsed in VerifyFinal.
    /// </summary>
    public override void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize){
        TElBuiltInECDSAPublicKeyCrypto __self = this;
        byte[] Sig = null;
        if ((FKeyMaterial == null) || !FKeyMaterial.IsPublic)
        {
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
        }
        
        try {
            SBUtils.__Global.SetLength(ref FSpool, 0);
            SBUtils.__Global.SetLength(ref Sig, SigSize);
            SBUtils.__Global.SBMove(Signature, Index, Sig, 0, SigSize);
            SBUtils.__Global.SetLength(ref FSignature, SigSize);
            SBUtils.__Global.SBMove(Sig, 0, FSignature, 0, SigSize);
            if (!FInputIsHash)
            {
                // As in SignInit, the hash algorithm is fixed at init time.
                FHashFunction = new SBCryptoProvBuiltInHash.TElBuiltInHashFunction(__self.GetUsedHashFunction(), FHardwareCryptoUsePolicy, (SBCryptoProv.TElCPParameters) null, (SBCryptoProv.TElCustomCryptoKey) null);
            }
            
        }
        finally {
            SBUtils.__Global.ReleaseArray(ref Sig);
        }
    }
    
    /// <summary>
    /// Same accumulation rule as SignUpdate, feeding either FSpool or the verification hash.
    /// </summary>
    public override void VerifyUpdate(byte[] Buffer, int Index, int Size){
        int offset = 0;
        if (FInputIsHash)
        {
            offset = ((FSpool == null)) ? (0) : ((FSpool.Length));
            SBUtils.__Global.SetLength(ref FSpool, offset + Size);
            SBUtils.__Global.SBMove(Buffer, Index, FSpool, offset, Size);
        }
        else
        {
            FHashFunction.Update(Buffer, Index, Size);
        }
        
    }
    
    /// <summary>
    /// Returns 0 when the signature verifies and 1 otherwise, including an empty signature or one
    /// whose parts decode to zero length. Missing key properties throw instead of returning 1.
    /// </summary>
    public override int VerifyFinal(){
        int Result = 0;
        byte[] A = default;
        byte[] B = default;
        byte[] Gx = default;
        byte[] Gy = default;
        byte[] N = default;
        byte[] P = default;
        byte[] FHash = null;
        byte[] R = null;
        byte[] S = null;
        int RLen = 0;
        int SLen = 0;
        int Plain = 0;
        byte[] Qx = null;
        byte[] Qy = null;
        int FieldType = 0;
        int FieldInt = 0;
        if (!FKeyMaterial.IsPublic)
        {
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
        }
        
        try {
            if (!FInputIsHash)
            {
                FHash = FHashFunction.Finish();
                object TempObj = FHashFunction;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                FHashFunction = ((SBCryptoProvBuiltInHash.TElBuiltInHashFunction) (TempObj));
            }
            else
            {
                SBUtils.__Global.SetLength(ref FHash, (FSpool == null) ? ( 0 ) : ( FSpool.Length ));
                SBUtils.__Global.SBMove(FSpool, 0, FHash, 0, (FSpool == null) ? ( 0 ) : ( FSpool.Length ));
                // The spool is emptied once copied, so a following session starts with no leftover
                // input.
                SBUtils.__Global.SetLength(ref FSpool, 0);
            }
            
            // An empty stored signature fails fast with 1 before any key properties are read.
            if ((FSignature == null) || (FSignature.Length <= 0))
            {
                Result = 1;
                return Result;
            }
            
            // Plain layout is split in half, with any odd byte going to s; e.g. 64 bytes give 32
            // and 32, and 65 bytes give 32 and 33.
            if (FPlainECDSA)
            {
                RLen = (FSignature == null) ? ( 0 ) : ( FSignature.Length ) >> 1;
                SLen = (FSignature == null) ? ( 0 ) : ( FSignature.Length ) - RLen;
                SBUtils.__Global.SetLength(ref R, RLen);
                SBUtils.__Global.SetLength(ref S, SLen);
                SBUtils.__Global.SBMove(FSignature, 0, R, 0, RLen);
                SBUtils.__Global.SBMove(FSignature, RLen, S, 0, SLen);
                Plain = 1;
            }
            else
            {
                // DecodeSignature is called once with zero sizes to learn the lengths of r and s,
                // then again into buffers of those sizes; a zero length on either pass counts as
                // failure and returns 1.
                Plain = 0;
                RLen = 0;
                SLen = 0;
                DecodeSignature(FSignature, 0, (FSignature == null) ? ( 0 ) : ( FSignature.Length ), ref R, 0, ref RLen, ref S, 0, ref SLen);
                if ((RLen <= 0) || (SLen <= 0))
                {
                    Result = 1;
                    return Result;
                }
                
                SBUtils.__Global.SetLength(ref R, RLen);
                SBUtils.__Global.SetLength(ref S, SLen);
                DecodeSignature(FSignature, 0, (FSignature == null) ? ( 0 ) : ( FSignature.Length ), ref R, 0, ref RLen, ref S, 0, ref SLen);
                if ((RLen <= 0) || (SLen <= 0))
                {
                    Result = 1;
                    return Result;
                }
                
                SBUtils.__Global.SetLength(ref R, RLen);
                SBUtils.__Global.SetLength(ref S, SLen);
            }
            
            N = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_N, null);
            P = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_P, null);
            A = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_A, null);
            B = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_B, null);
            Gx = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_X, null);
            Gy = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_Y, null);
            Qx = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QX, null);
            Qy = FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_QY, null);
            FieldInt = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_INT, null), 0);
            FieldType = SBCryptoProvUtils.__Global.GetIntegerPropFromBuffer(FKeyMaterial.GetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_FIELD_TYPE_INT, null), 0);
            // Verification also needs the public point Qx, Qy; any missing property throws 88070
            // rather than reporting a bad signature.
            if (((Qx == null) || (Qx.Length == 0)) ||
                ((Qy == null) || (Qy.Length == 0)) ||
                ((N == null) || (N.Length == 0)) ||
                ((A == null) || (A.Length == 0)) ||
                ((B == null) || (B.Length == 0)) ||
                ((Gx == null) || (Gx.Length == 0)) ||
                ((Gy == null) || (Gy.Length == 0)) ||
                ((P == null) || (P.Length == 0)))
            {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88070, "Bad key material");
            }
            
            // SBECDSA's true maps to 0 and false to 1, matching the early failure returns above.
            Result = (SBECDSA.__Global.VerifyEx(FHash, Qx, Qy, R, S, A, B, Gx, Gy, N, P, FieldType, FieldInt, Plain)) ? (0) : (1);
        }
        finally {
            SBUtils.__Global.ReleaseArray(ref R);
            SBUtils.__Global.ReleaseArray(ref S);
            SBUtils.__Global.ReleaseArray(ref FHash);
            SBUtils.__Global.ReleaseArray(ref N);
            SBUtils.__Global.ReleaseArray(ref Qx);
            SBUtils.__Global.ReleaseArray(ref Qy);
            SBUtils.__Global.ReleaseArray(ref A);
            SBUtils.__Global.ReleaseArray(ref B);
            SBUtils.__Global.ReleaseArray(ref P);
            SBUtils.__Global.ReleaseArray(ref Gx);
            SBUtils.__Global.ReleaseArray(ref Gy);
        }
        return Result;
    }
    
    /// <summary>
    /// Setting any value other than 32767 overrides the OID-based choice in GetUsedHashFunction; it
    /// is read when a signing or verification session is initialised.
    /// </summary>
    public int HashAlgorithm {
        get {
            return FHashAlgorithm;
        }
        set {
            FHashAlgorithm = value;
        }
    }
    
    /// <summary>
    /// Read by SignFinal and VerifyFinal to choose the signature layout; the constructors set it
    /// false even for plain OIDs, so plain mode is enabled only through this setter.
    /// </summary>
    public bool PlainECDSA {
        get {
            return FPlainECDSA;
        }
        set {
            FPlainECDSA = value;
        }
    }

    public override TElBuiltInPublicKeyCrypto.MetaClass GetMetaClass(){
        return TElBuiltInECDSAPublicKeyCrypto.MetaClass.Instance;
    }
    
    /// <summary>
    /// Only 29702 is accepted as a numeric algorithm; this is also the code the parameterless
    /// constructor passes.
    /// </summary>
    protected internal static bool DoIsAlgorithmSupported(TElBuiltInPublicKeyCrypto.MetaClass _cls, int Alg){
        bool Result = false;
        Result = Alg == 29702;
        return Result;
    }
    
    /// <summary>
    /// Accepts exactly the twelve OIDs that GetUsedHashFunction maps, six standard and six plain;
    /// any other OID, including an empty one, is rejected.
    /// </summary>
    protected internal static bool DoIsAlgorithmSupported(TElBuiltInPublicKeyCrypto.MetaClass _cls, byte[] OID){
        bool Result = false;
        if ((((((((((SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA1) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA224) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA256)) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA384)) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_SHA512)) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_RECOMMENDED)) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA1)) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA224)) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA256)) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA384)) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_SHA512)) || SBUtils.__Global.CompareContent(OID, SBConstants.__Global.SB_OID_ECDSA_PLAIN_RIPEMD160))
        {
            Result = true;
        }
        
        return Result;
    }
    
    protected internal static string DoGetName(TElBuiltInPublicKeyCrypto.MetaClass _cls){
        string Result = "";
        Result = "ECDSA";
        return Result;
    }
    
    protected internal static string DoGetDescription(TElBuiltInPublicKeyCrypto.MetaClass _cls){
        string Result = "";
        Result = "Implements ECDSA signing functionality";
        return Result;
    }
    
    /// <summary>
    /// Class-level descriptor used for capability queries and construction without a prior
    /// instance; all its overrides delegate to the static Do* methods of the outer class.
    /// </summary>
    public class MetaClass : TElBuiltInPublicKeyCrypto.MetaClass {
        
        public static readonly TElBuiltInECDSAPublicKeyCrypto.MetaClass Instance;
        
        /// <summary>
        /// The single Instance is built here, and the protected constructor keeps outside code from
        /// creating others.
        /// </summary>
        static MetaClass() {
            Instance = new MetaClass();
        }
        
        protected MetaClass() {
        }
        
        public override System.Type ActualType(){ return typeof(TElBuiltInECDSAPublicKeyCrypto); }
        

        protected internal override bool IsAlgorithmSupported(int Alg){
            return TElBuiltInECDSAPublicKeyCrypto.DoIsAlgorithmSupported(this, Alg);
        }
        
        protected internal override bool IsAlgorithmSupported(byte[] OID){
            return TElBuiltInECDSAPublicKeyCrypto.DoIsAlgorithmSupported(this, OID);
        }
        
        protected internal override string GetName(){
            return TElBuiltInECDSAPublicKeyCrypto.DoGetName(this);
        }
        
        protected internal override string GetDescription(){
            return TElBuiltInECDSAPublicKeyCrypto.DoGetDescription(this);
        }
        
        /// <summary>
        /// Each factory overload maps one-to-one onto a constructor, so unsupported OIDs or
        /// algorithms throw the same 88081 error.
        /// </summary>
        public override object @new(byte[] OID){return new TElBuiltInECDSAPublicKeyCrypto(OID);}
        
        public override object @new(int Alg){return new TElBuiltInECDSAPublicKeyCrypto(Alg);}
        
        public override object @new(){return new TElBuiltInECDSAPublicKeyCrypto();}
    }
    }
}
