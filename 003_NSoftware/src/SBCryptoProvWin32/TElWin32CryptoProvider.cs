/*
 * Runs symmetric ciphers, hashes, HMACs and public-key decryption, encryption, signing and
 * verification on the Windows CryptoAPI and, for some keys, on CNG, behind the library's generic
 * crypto-provider interface. Init builds an ordered list of native provider descriptors from the
 * options, and the support checks and most Init methods scan that list, taking the first entry
 * that handles the algorithm. Each operation runs as Init, Update and Final on a
 * TElWin32CryptoContext. Symmetric data is cut into whole blocks with the remainder held in the
 * context's spools, while public-key input is spooled or hashed and then processed in the Final
 * call. Keys and contexts made here are recorded in FKeys and FContexts under FLock when StoreKeys
 * is set, and Deinit frees them. OAEP decryption without system OAEP support is handed to another
 * provider chosen by the crypto provider manager.
 */
using System;
using SBSharedResource;
using SBLists;
using SBCryptoProv;
using SBConstants;
using SBUtils;
using SBTypes;
using SBCryptoProvManager;


namespace SBCryptoProvWin32
{
    public partial class TElWin32CryptoProvider : TElExternalCryptoProvider 
    {
        /// <summary>
        /// Keys created or cloned by this provider while StoreKeys is set. Every change happens
        /// under FLock's write lock. ReleaseKey removes a single entry, and ClearKeys frees
        /// whatever is still listed, so a key released earlier is not freed a second time.
        /// </summary>
        protected internal ArrayList FKeys; // of TElCustomCryptoKey
        /// <summary>
        /// Contexts created by the Init methods while StoreKeys is set, plus every HashInit context
        /// whose StoreKeys check passes. ReleaseCryptoContext removes an entry under FLock, and
        /// ClearContexts frees any that remain.
        /// </summary>
        protected internal ArrayList FContexts; // of TElCustomCryptoContext
        /// <summary>
        /// Guards FKeys and FContexts. Deinit frees it right after ClearKeys and ClearContexts, so
        /// no method that locks may run after Deinit.
        /// </summary>
        protected internal TElSharedResource FLock;
        /// <summary>
        /// Read by DecryptPKI. When a CryptoAPI decryption fails and the certificate names the base
        /// provider, a true value makes it try again through the enhanced provider name. Init sets
        /// it to true.
        /// </summary>
        protected internal bool FTryEnhancedCryptoProvider;
        /// <summary>
        /// Selects how signature buffer sizes are found. True asks CryptSignHash for the length
        /// with a null buffer. False, which Init sets, uses SB_MAX_OPRESULT_SIZE with no native
        /// call.
        /// </summary>
        protected internal bool FNativeSizeCalculation;
        /// <summary>
        /// Returned by GetProviderProp for the window-handle property. SetProviderProp ignores that
        /// property, so the value stays at the 0 that Init sets.
        /// </summary>
        protected internal uint FWindowHandle;
        /// <summary>
        /// TElWin32ProviderInfo descriptors in the order RefreshProviderInfos added them. Lookups
        /// stop at the first matching entry, so this order decides which native provider serves an
        /// operation.
        /// </summary>
        protected internal ArrayList FProviderInfos; // of TElWin32ProviderInfo
        /// <summary>
        /// Text of the last native failure, "Win32 error: n". TrySignHash and the CNG branches of
        /// DecryptPKI set it, and SignFinal puts it into its exception.
        /// </summary>
        protected internal string FLastSigningError;
        /// <summary>
        /// Numeric form of FLastSigningError, taken from GetLastWin32Error or from the CNG status.
        /// </summary>
        protected internal uint FLastSigningErrorCode;
        
        // Returns True if the provider has been registered successfully
        protected internal bool AddProviderInfo(IntPtr Handle, string Name, bool FIPSCompliant)
        {
            // The Handle argument carries a provider type constant cast to IntPtr, not an open
            // handle. It is cast to int for Info.Init, which receives the type, the provider name,
            // true and the FIPS flag.
            TElWin32ProviderInfo Info;
            bool Result;
            Info = new TElWin32ProviderInfo();
            Result = Info.Init((int)Handle, Name, true, FIPSCompliant);
            // Only a descriptor whose Init succeeded is listed. A missing native provider simply
            // leaves no entry, and the other registrations go on.
            if (Result)
            {
                FProviderInfos.Add(Info);
            }
            else
            {
                // SecurityCriticalDispose runs before FreeAndNil, so the descriptor's own cleanup
                // happens before the object is freed. The round trip through an object variable
                // lets FreeAndNil, which takes a ref object, write back into the typed local.
                Info.SecurityCriticalDispose();
                {
                    object __temp_object = Info;
                    SBUtils.__Global.FreeAndNil(ref __temp_object);
                    Info = (TElWin32ProviderInfo) __temp_object;
                }
            }
            return Result;
        }
        
        /// <summary>
        /// Adds the single CNG descriptor. FCNGProviderInfo is set before InitCNG, so InitCNG
        /// already sees the flag. VerifyInit later reads the same flag to accept an entry that has
        /// no CryptoAPI handle. Returns InitCNG's result, and a failed descriptor is disposed and
        /// not listed.
        /// </summary>
        protected internal bool AddCNGProviderInfo(bool FIPSCompliant) {
            TElWin32ProviderInfo Info;
            bool Result;
        
            Info = new TElWin32ProviderInfo();
            Info.FCNGProviderInfo = true;
            Result = Info.InitCNG(true, FIPSCompliant);
            
            if (Result) {
                FProviderInfos.Add(Info);
            }
            else {
                Info.SecurityCriticalDispose();
                {
                    object __temp_object = Info;
                    SBUtils.__Global.FreeAndNil(ref __temp_object);
                    Info = (TElWin32ProviderInfo) __temp_object;
                }
            }
            
            return Result;
        }
        
        /// <summary>
        /// Rebuilds FProviderInfos from scratch on each call, so options changed since the last
        /// call take effect here. The order of the tests below is the search order. For example,
        /// with the base and enhanced options both on, the base entry comes first and wins in
        /// EncryptInit whenever both support the algorithm. The last argument marks entries as FIPS
        /// compliant, and IsAlgorithmSupported skips the other entries when FFIPSMode is on.
        /// </summary>
        protected internal void RefreshProviderInfos()
        {
            TElWin32CryptoProvider __with1 = this;
            TElWin32CryptoProviderOptions Opts;
            __with1.ClearProviderInfos();
            // Assumes the options object is a TElWin32CryptoProviderOptions, which CreateOptions
            // returns. Another options type would leave Opts null and fail on the first option
            // read.
            Opts = __with1.Options as TElWin32CryptoProviderOptions;
            
            if (Opts.FUseBaseCSP)
            {
                __with1.AddProviderInfo((IntPtr)SBWinCrypt.__Global.PROV_RSA_FULL, "Microsoft Base Cryptographic Provider v1.0", false);
            }
            
            if (Opts.FUseStrongCSP)
            {
                __with1.AddProviderInfo((IntPtr)SBWinCrypt.__Global.PROV_RSA_FULL, "Microsoft Strong Cryptographic Provider", false);
            }
            
            if (Opts.FUseEnhancedCSP)
            {
                __with1.AddProviderInfo((IntPtr)SBWinCrypt.__Global.PROV_RSA_FULL, "Microsoft Enhanced Cryptographic Provider v1.0", true);
            }
            
             if (Opts.FUseAESCSP)
            {
                // The second name is tried only when registering the first one fails, so at most
                // one of the two AES entries is listed.
                if (!__with1.AddProviderInfo((IntPtr)SBWinCrypt.__Global.PROV_RSA_AES, 
                    "Microsoft Enhanced RSA and AES Cryptographic Provider", true)) 
                {
                    // Fallback on prototype crypto provider
                    __with1.AddProviderInfo((IntPtr)SBWinCrypt.__Global.PROV_RSA_AES, 
                        "Microsoft Enhanced RSA and AES Cryptographic Provider (Prototype)", true);
                }
            }
            
            if (Opts.FUseDSSCSP)
            {
                __with1.AddProviderInfo((IntPtr)SBWinCrypt.__Global.PROV_DSS, "Microsoft Base DSS Cryptographic Provider", false);
            }
            if (Opts.FUseBaseDSSDHCSP)
            {
                __with1.AddProviderInfo((IntPtr)SBWinCrypt.__Global.PROV_DSS_DH, "Microsoft Base DSS and Diffie-Hellman Cryptographic Provider", false);
            }
            if (Opts.FUseEnhancedDSSDHCSP)
            {
                __with1.AddProviderInfo((IntPtr)SBWinCrypt.__Global.PROV_DSS_DH, "Microsoft Enhanced DSS and Diffie-Hellman Cryptographic Provider", true);
            }
            if (Opts.FUseRSASchannelCSP)
            {
                __with1.AddProviderInfo((IntPtr)SBWinCrypt.__Global.PROV_RSA_SCHANNEL, "Microsoft RSA SChannel Cryptographic Provider", false);
            }
            if (Opts.FUseRSASignatureCSP)
            {
                __with1.AddProviderInfo((IntPtr)SBWinCrypt.__Global.PROV_RSA_SIG, "Microsoft RSA Signature Cryptographic Provider", false);
            }
            
            if (Opts.FUseECDSASigCSP)
            {
                // Types 14 to 17 are registered with empty names, so Info.Init gets only the
                // provider type to work with. Each type is added only when its own option is set.
                __with1.AddProviderInfo((IntPtr)14, "", false);
            }
            
            if (Opts.FUseECNRASigCSP)
            {
                __with1.AddProviderInfo((IntPtr)15, "", false);
            }
            
            if (Opts.FUseECDSAFullCSP)
            {
                __with1.AddProviderInfo((IntPtr)16, "", false);
            }
            
            if (Opts.FUseECNRAFullCSP)
            {
                __with1.AddProviderInfo((IntPtr)17, "", false);
            }
            
            if (Opts.FUseDHSchannelCSP)
            {
                __with1.AddProviderInfo((IntPtr)SBWinCrypt.__Global.PROV_DH_SCHANNEL, "Microsoft DH SChannel Cryptographic Provider", false);
            }
            
            if (Opts.FUseCPGOST) {
                // Base GOST provider
                __with1.AddProviderInfo((IntPtr)71, "Crypto-Pro GOST R 34.10-94 Cryptographic Service Provider", false);
                
                __with1.AddProviderInfo((IntPtr)75, "Crypto-Pro GOST R 34.10-2001 Cryptographic Service Provider", false);
            }
            if (Opts.FUseCNGProvider) {
                // Added last, so every CryptoAPI entry is consulted before the CNG descriptor.
                __with1.AddCNGProviderInfo(false);
            }
        }
        
        protected internal void ClearProviderInfos()
        {
            // Disposes each descriptor and then empties the list. No lock is taken, so callers
            // must not run this while another thread is scanning FProviderInfos.
            TElWin32ProviderInfo Info;
            TElWin32CryptoProvider __with1 = this;
            int I, __for_3;
            for (I = 0, __for_3 = __with1.FProviderInfos.Count - 1; I <= __for_3; I++)
            {
                Info = (TElWin32ProviderInfo) __with1.FProviderInfos[I];
                Info.SecurityCriticalDispose();
                Info.Dispose();
            }
            __with1.FProviderInfos.Clear();
        }
        
        /// <summary>
        /// Frees every tracked key under the write lock and empties FKeys. Any outside reference to
        /// one of these keys is left pointing at a freed object.
        /// </summary>
        protected internal void ClearKeys()
        {
            TElWin32CryptoProvider __with1 = this;
            __with1.FLock.WaitToWrite();
            try
            {
                int I, __for_3;
                for (I = 0, __for_3 = __with1.FKeys.Count - 1; I <= __for_3; I++)
                {
                    (__with1.FKeys[I] as TElCustomCryptoKey).Free();
                }
                __with1.FKeys.Clear();
            }
            finally
            {
                // Done sits in finally, so an exception thrown by a key's Free does not leave the
                // lock held.
                FLock.Done();
            }
        }
        
        /// <summary>
        /// Same pattern as ClearKeys, applied to the tracked contexts.
        /// </summary>
        protected internal void ClearContexts()
        {
            TElWin32CryptoProvider __with1 = this;
            __with1.FLock.WaitToWrite();
            try
            {
                int I, __for_3;
                for (I = 0, __for_3 = __with1.FContexts.Count - 1; I <= __for_3; I++)
                {
                    (__with1.FContexts[I] as TElCustomCryptoContext).Free();
                }
                __with1.FContexts.Clear();
            }
            finally
            {
                FLock.Done();
            }
        }
        
        /// <summary>
        /// Wraps a new TElWin32CryptoKey without any support check, deriving FAlgorithm from the
        /// OID. AlgParams and Params are not read. DecryptKey uses this helper to build the key
        /// that holds an imported session key.
        /// </summary>
        protected internal TElCustomCryptoKey InternalCreateKey(byte[] AlgOID, byte[] AlgParams, TElCPParameters Params = null)
        {
            TElCustomCryptoKey Result;
            TElWin32CryptoKey __with1 = new TElWin32CryptoKey(this);
            Result = __with1;
            __with1.FAlgorithm = SBConstants.__Global.GetAlgorithmByOID(AlgOID, false);
            if (FOptions.StoreKeys)
            {
                FLock.WaitToWrite();
                try
                {
                    FKeys.Add(Result);
                }
                finally
                {
                    FLock.Done();
                }
            }
            return Result;
        }
        
        // ------------------------------- Miscellaneous operations -----------------------------
        protected internal bool TrySignHash(TElCustomCryptoContext Context, IntPtr Hash, uint KeySpec,
            ref byte[] OutBuf, int OutBufStartIndex, ref int OutBufSize)
        {
            // Signs an existing native hash object with the key pair named by KeySpec. The result
            // is copied into OutBuf in big-endian order, or re-encoded for algorithm 29698.
            // Returns false when the buffer is too small, with OutBufSize set to the size needed.
            // Returns false with OutBufSize 0 when signing fails, after recording the error in
            // FLastSigningError and FLastSigningErrorCode.
            TElWin32CryptoProvider __with1 = this;
            uint FLen;
            byte[] FTmpBuf;
            int I, __for_5;
            byte B;
            byte[] R, S;
            System.Runtime.InteropServices.GCHandle hHash;
            bool Result;
            FTmpBuf = null;
            FLen = 0;

            // The native path calls CryptSignHash with a null buffer to learn the length.
            // Otherwise FLen is the fixed upper bound SB_MAX_OPRESULT_SIZE, so no native call
            // happens before the buffer check.
            if (FNativeSizeCalculation)
            {
                Result = SBWinCrypt.__Global.CryptSignHash(Hash, KeySpec, null, 0, IntPtr.Zero, ref FLen) != 0;
            }
            else
            {
                FLen = (uint)__Global.SB_MAX_OPRESULT_SIZE;
                Result = true;
            }

            if (Result)
            {
                // Algorithm 29698's output is re-encoded below, so 16 extra bytes are reserved on
                // top of the raw length.
                if (Context.Algorithm == 29698)
                {
                    FLen = FLen + 16;
                }
                // The needed size is reported back without signing. Callers can call again with a
                // larger buffer, and the hash object is not consumed on this path.
                if (OutBufSize < (int)FLen)
                {
                    OutBufSize = (int)FLen;
                    Result = false;
                }
                else
                {
                    SBUtils.__Global.SetLength(ref FTmpBuf, (int)FLen);
                    // The temporary buffer is pinned so its address stays valid for the whole
                    // native call. FLen is updated in place to the real signature length.
                    hHash = System.Runtime.InteropServices.GCHandle.Alloc(FTmpBuf, System.Runtime.InteropServices.GCHandleType.Pinned);
                    try
                    {
                        Result = SBWinCrypt.__Global.CryptSignHash(Hash, KeySpec, null, 0, System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement((System.Array) FTmpBuf, 0), ref FLen) != 0;
                    }
                    finally
                    {
                        hHash.Free();
                    }
                    if (!Result)
                    {
                        FLastSigningErrorCode = (uint) System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                        FLastSigningError = string.Format("Win32 error: {0}", FLastSigningErrorCode);
                        OutBufSize = 0;
                        return Result;
                    }

                    // With UseExtraSizeChecks on, output for algorithm 29697 is capped at the key
                    // length in bytes. For example, a 2048-bit key gives at most 256 bytes even if
                    // FLen came back larger.
                    if ((__with1.Options as TElWin32CryptoProviderOptions).UseExtraSizeChecks 
                        && (Context.Algorithm == 29697) && (FLen > (Context.KeySize/8)))
                    {
                        FLen = (uint) (Context.KeySize/8); // insure no longer than key_size/8 octets
                    }
                    if (Context.Algorithm != 29698)
                    {
                        // CryptoAPI returns signatures little-endian, so the bytes are copied out
                        // in reverse. For example, FTmpBuf = 01 02 03 gives OutBuf = 03 02 01.
                        for (I = 0, __for_5 = (int)FLen - 1; I <= __for_5; I++)
                        {
                            OutBuf[I + OutBufStartIndex] = FTmpBuf[(int)FLen - I - 1];
                        }
                        OutBufSize = (int)FLen;
                    }
                    else
                    {
                        // A 40-byte result is split into two 20-byte halves. Any other length for
                        // 29698 is passed through unchanged in the else branch.
                        if (FLen == 40)
                        {
                            for (I = 0, __for_5 = (int)((FLen >> 1) - 1); I <= __for_5; I++)
                            {
                                B = FTmpBuf[(int)FLen - I - 1];
                                FTmpBuf[(int)FLen - I - 1] = FTmpBuf[I];
                                FTmpBuf[I] = B;
                            }

                            I = 0;
                            // After the reversal, bytes 20 to 39 hold the first native half in
                            // big-endian, which becomes R. Bytes 0 to 19 hold the second half,
                            // which becomes S.
                            R = SBUtils.__Global.CloneArray(FTmpBuf, 20, 20);
                            S = SBUtils.__Global.CloneArray(FTmpBuf, 0, 20);

                            SBDSA.__Global.EncodeSignature(R, S, ref FTmpBuf, ref I);
                            SBUtils.__Global.SetLength(ref FTmpBuf, I);

                            SBDSA.__Global.EncodeSignature(R, S, ref FTmpBuf, ref I);
                            // The encoding can exceed the 40 raw bytes, so it is copied only if it
                            // fits. Otherwise the needed size is reported and false returned.
                            if (I <= OutBufSize)
                            {
                                SBUtils.__Global.SBMove(FTmpBuf, 0, OutBuf, OutBufStartIndex, I);
                                OutBufSize = I;
                            }
                            else
                            {
                                OutBufSize = I;
                                Result = false;
                            }
                        }
                        else
                        {
                            // Lengths other than 40 for algorithm 29698 are copied as produced,
                            // with no byte reversal.
                            if ((int)FLen <= OutBufSize)
                            {
                                OutBufSize = (int)FLen;
                                SBUtils.__Global.SBMove(FTmpBuf, 0, OutBuf, OutBufStartIndex, OutBufSize);
                            }
                            else
                            {
                                OutBufSize = (int)FLen;
                                Result = false;
                            }  
                        }  
                    }
                }
            }
            else
            {
                // The native size query failed. No output is produced and the caller sees size 0.
                OutBufSize = 0;
            }
            return Result;
        }
        
        /// <summary>
        /// Decrypts one public-key ciphertext block with the context's key and writes the plaintext
        /// into OutBuffer. Three routes exist. A certificate key uses cached native handles when
        /// context caching holds them. A certificate key without a cache opens its container from
        /// the certificate's stored provider info. A key with no certificate uses its own CryptoAPI
        /// or CNG handle. Returns false on failure or when OutSize is smaller than the key length
        /// in bytes. DecryptFinal relies on the size-only return.
        /// </summary>
        protected internal bool DecryptPKI(TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Size, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize)
        {
            TElWin32CryptoProvider __with1 = this;
            int I;
            byte[] FTmpBuf = null;
            IntPtr FKeyHandle = IntPtr.Zero;
            IntPtr FCert;
            uint ContentLen = 0;
            IntPtr Content;
            SBWinCrypt._CRYPT_KEY_PROV_INFO KPI;
            string provName, conName;
            IntPtr Prov;
            uint Len;
            IntPtr Key;
            System.Runtime.InteropServices.GCHandle h1, h2;
            IntPtr data, pInBuffer, pOutBuffer;
            IntPtr pPars;
            TElWin32CryptoContext WinCtx;
            bool Result;
            bool UseCert, IsCNGKey;
            uint SourceSize;
            byte[] AESData;
            int Status;

            // These hold the OAEP padding structure, its label and its pinned parameter block for
            // the CNG calls. PrepareOAEPPadInfo fills them, and ReleaseOAEPPadInfo frees the
            // pinned handle h.
            var Ti_BCRYPT_OAEP_PADDING_INFO = new SBWinCrypt.BCRYPT_OAEP_PADDING_INFO();           
            byte[] Label = null;
            IntPtr Pars = IntPtr.Zero;
            System.Runtime.InteropServices.GCHandle h = default(System.Runtime.InteropServices.GCHandle);

            if (!(Context is TElWin32CryptoContext))
            {
                throw new EElWin32CryptoProviderError(88074, "Invalid context");
            }

            WinCtx = Context as TElWin32CryptoContext;
            // With OAEP requested and system OAEP and PSS support turned off, decryption is done
            // in software by DecryptPKIOAEP instead of by any native path below.
            if (WinCtx.FUseOAEP && !(FOptions as TElWin32CryptoProviderOptions).FUseSystemOAEPAndPSS)
            {
                Result = __with1.DecryptPKIOAEP(Context, Buffer, StartIndex, Size, ref OutBuffer, OutStartIndex, ref OutSize);
                return Result;
            }
            Result = false;
            // The output must hold at least the key length in bytes, rounded up. For example, Bits
            // = 2048 gives ((2047 >> 3) + 1) = 256, and Bits = 2047 also gives 256. If OutSize is
            // smaller, it is set to that value and false is returned.
            if (OutSize < ((WinCtx.FKey.Bits - 1) >> 3) + 1)
            {
                OutSize = ((WinCtx.FKey.Bits - 1) >> 3) + 1;
                return Result;
            }

            // FTmpBuf holds the ciphertext in reverse order, because CryptDecrypt expects
            // little-endian input. The CNG branches pin the original Buffer instead, in its given
            // order.
            SBUtils.__Global.SetLength(ref FTmpBuf, Size);
            for (I = 0; I <= Size - 1; I++)
            {
                FTmpBuf[I] = Buffer[StartIndex + Size - I - 1];
            }

            Key = IntPtr.Zero;
            AESData = SBUtils.__Global.EmptyArray();
            FCert = IntPtr.Zero;
            // A non-zero certificate context selects the certificate routes. A zero context falls
            // through to the key's own handles.
            if ((WinCtx.FKey as TElWin32CryptoKey).FCertContext != IntPtr.Zero)
            {
                FCert = (WinCtx.FKey as TElWin32CryptoKey).FCertContext;
                UseCert = true;
            }
            else
            {
                UseCert = false;
            }

            if (UseCert)
            {
                // Caching applies only when the option is on and an earlier call stored a provider
                // in FCachedProv. CachedIsCNGKey then chooses between CryptoAPI and CNG.
                if ((FOptions as TElWin32CryptoProviderOptions).FCacheKeyContexts && 
                        (WinCtx.FKey as TElWin32CryptoKey).FCachedProv != IntPtr.Zero)
                {
                    // context-cached key
                    if (!(WinCtx.FKey as TElWin32CryptoKey).CachedIsCNGKey())
                    {
                        // Gets the key pair for the cached key spec. CryptDecrypt runs in place on
                        // a co-task memory copy with the final flag 1, and Len goes in as the
                        // ciphertext size and comes back as the plaintext size. The key handle and
                        // memory are released whether or not decryption succeeded.
                        if (SBWinCrypt.__Global.CryptGetUserKey((WinCtx.FKey as TElWin32CryptoKey).FCachedProv, 
                            (WinCtx.FKey as TElWin32CryptoKey).FCachedKeySpec, ref FKeyHandle) != 0)
                        {
                            Len = (uint) (FTmpBuf == null ? 0 : FTmpBuf.Length);
                            data = System.Runtime.InteropServices.Marshal.AllocCoTaskMem((int) Len);
                            System.Runtime.InteropServices.Marshal.Copy(FTmpBuf, 0, data, (int) Len);
                            if (SBWinCrypt.__Global.CryptDecrypt(FKeyHandle, IntPtr.Zero, 1, 0, data, ref Len) != 0)
                            {
                                System.Runtime.InteropServices.Marshal.Copy(data, OutBuffer,
                                    OutStartIndex,
                                    (int) Len);
                                OutSize = (int) Len;
                                Result = true;
                            }
                            System.Runtime.InteropServices.Marshal.FreeCoTaskMem(data);
                            SBWinCrypt.__Global.CryptDestroyKey(FKeyHandle);
                        }
                    }
                    else
                    {
                        // AESData is a scratch output sized to OutSize. SourceSize is passed both
                        // as the output capacity and as the place where NCryptDecrypt writes the
                        // plaintext length.
                        SourceSize = (uint) OutSize;
                        SBUtils.__Global.SetLength(ref AESData, (int)SourceSize);
                        h1 = System.Runtime.InteropServices.GCHandle.Alloc(Buffer, System.Runtime.InteropServices.GCHandleType.Pinned);
                        try
                        {
                            pInBuffer = System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(Buffer, StartIndex);
                            h2 = System.Runtime.InteropServices.GCHandle.Alloc(AESData, System.Runtime.InteropServices.GCHandleType.Pinned);
                            try
                            {
                                pOutBuffer = System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(AESData, 0);
        
                                // With OAEP, flag value 4 is passed together with the prepared
                                // padding info. Otherwise flag value 2 is passed with no padding
                                // info.
                                uint padding = 0;
                                if (WinCtx.FUseOAEP)
                                {
                                        padding = 4;
                                        __Global.PrepareOAEPPadInfo(WinCtx, ref Ti_BCRYPT_OAEP_PADDING_INFO, ref Label, ref Pars, ref h);
                                        pPars = Pars;
                                }
                                else
                                {
                                        padding = 2;
                                        pPars = IntPtr.Zero;
                                }

                                Status = (int)SBWinCrypt.__Global.NCryptDecrypt((WinCtx.FKey as TElWin32CryptoKey).FCachedCNGKeyHandle, pInBuffer, (uint)Size, pPars, pOutBuffer,
                                                        SourceSize, ref SourceSize, padding);
                            }
                            finally
                            {
                                // Pins and OAEP info are released in finally blocks, inner before
                                // outer, so an exception from the native call does not leave
                                // buffers pinned.
                                h2.Free();
                                if (WinCtx.FUseOAEP)
                                {
                                        __Global.ReleaseOAEPPadInfo(ref h);
                                }
                            }
                        }
                        finally
                        {
                            h1.Free();
                        }
                        
                        // A status of 0 counts as success, and the plaintext is copied from
                        // AESData. Any other status is recorded like a signing error, and Result
                        // stays false.
                        if (Status == 0)
                        {
                            OutSize = (int)SourceSize;
                            SBUtils.__Global.SBMove(AESData, 0, OutBuffer, OutStartIndex, OutSize);
                            Result = true;
                        } else {
                            FLastSigningErrorCode = (uint)Status;
                            FLastSigningError = string.Format("Win32 error: {0}", Status);
                        }
                    }
                }
                else
                {
                    // The first call has a null buffer and only fills ContentLen. Memory of that
                    // size is then allocated, and the second call reads certificate property 2
                    // into it, parsed as _CRYPT_KEY_PROV_INFO.
                    SBWinCrypt.__Global.CertGetCertificateContextProperty(FCert, 2, IntPtr.Zero, ref ContentLen);
                    Content = System.Runtime.InteropServices.Marshal.AllocCoTaskMem((int) ContentLen);
                    if (SBWinCrypt.__Global.CertGetCertificateContextProperty(FCert, 2, Content, ref ContentLen) != 0)
                    {
                        Prov = IntPtr.Zero;
                        KPI = new SBWinCrypt._CRYPT_KEY_PROV_INFO();
                        System.Runtime.InteropServices.Marshal.PtrToStructure(Content, KPI);
                        // A non-zero provider type without OAEP goes through CryptoAPI. A zero
                        // provider type, or an OAEP request, goes to the CNG storage-provider
                        // branch further down.
                        if ((KPI.dwProvType != 0) && !WinCtx.FUseOAEP)
                        {
                            // User-set container and provider names on the key override the names
                            // stored in the certificate, each one separately.
                            if (string.IsNullOrEmpty((WinCtx.FKey as TElWin32CryptoKey).FUserContName))
                            {
                                conName = System.Runtime.InteropServices.Marshal.PtrToStringUni(KPI.pwszContainerName);
                            }
                            else
                            {
                                conName = (WinCtx.FKey as TElWin32CryptoKey).FUserContName;
                            }
                            if (string.IsNullOrEmpty((WinCtx.FKey as TElWin32CryptoKey).FUserProvName))
                            {
                                provName = System.Runtime.InteropServices.Marshal.PtrToStringUni(KPI.pwszProvName);
                            }
                            else
                            {
                                provName = (WinCtx.FKey as TElWin32CryptoKey).FUserProvName;
                            }
                            // SetProvPINs runs on the new context before the key is fetched, so
                            // the key's PIN settings are in force for the decryption.
                            if (SBWinCrypt.__Global.CryptAcquireContext(ref Prov, conName, provName, KPI.dwProvType, 
                                KPI.dwFlags) != 0)
                            {
                                {
                                    (WinCtx.FKey as TElWin32CryptoKey).SetProvPINs(Prov);
                                    if (SBWinCrypt.__Global.CryptGetUserKey(Prov, KPI.dwKeySpec, ref FKeyHandle) != 0)
                                    {
                                        Len = (uint) (FTmpBuf == null ? 0 : FTmpBuf.Length);
                                        data = System.Runtime.InteropServices.Marshal.AllocCoTaskMem((int) Len);
                                        System.Runtime.InteropServices.Marshal.Copy(FTmpBuf, 0, data, (int) Len);
                                        if (SBWinCrypt.__Global.CryptDecrypt(FKeyHandle, IntPtr.Zero, 1, 0, data, ref Len) != 0)
                                        {
                                            System.Runtime.InteropServices.Marshal.Copy(data, OutBuffer,
                                                OutStartIndex,
                                                (int) Len);
                                            OutSize = (int) Len;
                                            Result = true;
                                        }
                                        System.Runtime.InteropServices.Marshal.FreeCoTaskMem(data);
                                        SBWinCrypt.__Global.CryptDestroyKey(FKeyHandle);
                                    }
                                    // With caching, the provider and key spec are stored on the
                                    // key for later calls, and the context is not released here.
                                    // Without caching, the context is released once decryption is
                                    // done.
                                    if ((FOptions as TElWin32CryptoProviderOptions).FCacheKeyContexts)
                                    {
                                        (WinCtx.FKey as TElWin32CryptoKey).FCachedProv = Prov;
                                        (WinCtx.FKey as TElWin32CryptoKey).FCachedKeySpec = KPI.dwKeySpec;
                                    }
                                    else if (Prov != IntPtr.Zero)
                                    {
                                    if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
                                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, 
                                            @"Base", @"SBCryptoProvWin32", @"TElWin32CryptoKey", @"DecryptPKI", 
                                            @"Releasing context (16)");
                                    }
                                        SBWinCrypt.__Global.CryptReleaseContext(Prov, 0);
                                    }
                                }
                            }
                            // Runs only when the first attempt failed, the option is on and the
                            // stored provider is the base provider. The same container is then
                            // reopened under the enhanced provider name and the same steps are
                            // repeated.
                            if (!Result && FTryEnhancedCryptoProvider)
                            {
                                if (provName == "Microsoft Base Cryptographic Provider v1.0")
                                {
                                    if (SBWinCrypt.__Global.CryptAcquireContext(ref Prov, conName, "Microsoft Enhanced Cryptographic Provider v1.0", KPI.dwProvType, KPI.dwFlags) != 0)
                                    {
                                        {
                                            (WinCtx.FKey as TElWin32CryptoKey).SetProvPINs(Prov);
                                            if (SBWinCrypt.__Global.CryptGetUserKey(Prov, KPI.dwKeySpec, ref FKeyHandle) != 0)
                                            {
                                                Len = (uint) (FTmpBuf == null ? 0 : FTmpBuf.Length);
                                                data = System.Runtime.InteropServices.Marshal.AllocCoTaskMem((int) Len);
                                                System.Runtime.InteropServices.Marshal.Copy(FTmpBuf, 0, data, (int) Len);
                                                if (SBWinCrypt.__Global.CryptDecrypt(FKeyHandle, IntPtr.Zero, 1, 0, data, ref Len) != 0)
                                                {
                                                    System.Runtime.InteropServices.Marshal.Copy(data, OutBuffer,
                                                        OutStartIndex,
                                                        (int) Len);
                                                    OutSize = (int) Len;
                                                    Result = true;
                                                }
                                                System.Runtime.InteropServices.Marshal.FreeCoTaskMem(data);
                                                SBWinCrypt.__Global.CryptDestroyKey(FKeyHandle);
                                            }
                                            if ((FOptions as TElWin32CryptoProviderOptions).FCacheKeyContexts)
                                            {
                                                (WinCtx.FKey as TElWin32CryptoKey).FCachedProv = Prov;
                                                (WinCtx.FKey as TElWin32CryptoKey).FCachedKeySpec = KPI.dwKeySpec;
                                            }
                                            else if (Prov != IntPtr.Zero)
                                            {
                                    if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
                                        SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, 
                                            @"Base", @"SBCryptoProvWin32", @"TElWin32CryptoKey", @"DecryptPKI", 
                                            @"Releasing context (17)");
                                    }
                                                SBWinCrypt.__Global.CryptReleaseContext(Prov, 0);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        else if (__Global.CNGCryptoProviderHandleManager().OpenCNGStorageProvider(ref Prov, KPI.pwszProvName, 0) == 0)
                        {
                            // The key is opened by the container name in the certificate. The user
                            // name overrides do not apply on this CNG route.
                            if (SBWinCrypt.__Global.NCryptOpenKey(Prov, ref Key, KPI.pwszContainerName, 0, KPI.dwFlags) == 0)
                            {
                                {
                                    (WinCtx.FKey as TElWin32CryptoKey).SetProvPINs(Prov);
                                    // Same CNG decryption sequence as the cached branch, but using
                                    // the key handle opened just now.
                                    SourceSize = (uint) OutSize;
                                    SBUtils.__Global.SetLength(ref AESData, (int) SourceSize);
            
                                    h1 = System.Runtime.InteropServices.GCHandle.Alloc(Buffer, System.Runtime.InteropServices.GCHandleType.Pinned);
                                    try
                                    {
                                        pInBuffer = System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(Buffer, StartIndex);
                                        h2 = System.Runtime.InteropServices.GCHandle.Alloc(AESData, System.Runtime.InteropServices.GCHandleType.Pinned);
                                        try
                                        {
                                            pOutBuffer = System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(AESData, 0);
                                            
                                            uint padding = 0;
                                            if (WinCtx.FUseOAEP)
                                            {
                                                padding = 4;
                                                __Global.PrepareOAEPPadInfo(WinCtx, ref Ti_BCRYPT_OAEP_PADDING_INFO, ref Label, ref Pars, ref h);
                                                pPars = Pars;
                                            }
                                            else
                                            {
                                                padding = 2;
                                                pPars = IntPtr.Zero;
                                            }

                                            Status = (int)SBWinCrypt.__Global.NCryptDecrypt(Key, pInBuffer, (uint)Size, pPars, pOutBuffer,
                                                                        SourceSize, ref SourceSize, padding);
                                        }
                                        finally
                                        {
                                            h2.Free();
                                            if (WinCtx.FUseOAEP)
                                            {
                                                __Global.ReleaseOAEPPadInfo(ref h);
                                            }
                                        }
                                    }
                                    finally
                                    {
                                        h1.Free();
                                    }
                                    
                                    if (Status == 0)
                                    {
                                        OutSize = (int)SourceSize;
                                        SBUtils.__Global.SBMove(AESData, 0, OutBuffer, OutStartIndex, OutSize);                                                
                                        Result = true;
                                    }
                                    else
                                    {
                                        FLastSigningErrorCode = (uint)Status;
                                        FLastSigningError = string.Format("Win32 error: {0}", Status);
                                    }

                                    // The opened provider and key are cached only when caching is
                                    // on and no provider is cached yet. Otherwise both are freed,
                                    // so a key keeps the first provider it cached.
                                    if ((FOptions as TElWin32CryptoProviderOptions).FCacheKeyContexts && (WinCtx.FKey as TElWin32CryptoKey).FCachedProv == IntPtr.Zero)
                                    {
                                        (WinCtx.FKey as TElWin32CryptoKey).FCachedProv = Prov;
                                        (WinCtx.FKey as TElWin32CryptoKey).FCachedKeySpec = 0;
                                        (WinCtx.FKey as TElWin32CryptoKey).FCachedAESProv = IntPtr.Zero;
                                        (WinCtx.FKey as TElWin32CryptoKey).FCachedCNGKeyHandle = Key;
                                    }
                                    else 
                                    {
                                        SBWinCrypt.__Global.NCryptFreeObject(Key);
                                        __Global.CNGCryptoProviderHandleManager().FreeCNGStorageProvider(Prov);
                                    }
                                }
                            }
                            else
                            {
                                // Opening the key failed, so the storage provider is freed at once
                                // and nothing is cached.
                                __Global.CNGCryptoProviderHandleManager().FreeCNGStorageProvider(Prov);
                                Prov = IntPtr.Zero;
                            }
                        }
                    }
                    // Freed on every outcome of the property read, including when the second read
                    // fails.
                    System.Runtime.InteropServices.Marshal.FreeCoTaskMem(Content);
                }
            }
            else
            {
                // No certificate: the key's own handle is used directly. IsCNGKey chooses between
                // the CryptoAPI and CNG calls.
                Len = (uint) (FTmpBuf == null ? 0 : FTmpBuf.Length);
                IsCNGKey = (WinCtx.FKey as TElWin32CryptoKey).IsCNGKey();
                if (!IsCNGKey)
                {
                    data = System.Runtime.InteropServices.Marshal.AllocCoTaskMem((int) Len);
                    System.Runtime.InteropServices.Marshal.Copy(FTmpBuf, 0, data, (int) Len);
                    {
                        // Uses the same in-place CryptDecrypt steps as the certificate routes, but
                        // with the key's FHandle, which this method does not destroy.
                        if (SBWinCrypt.__Global.CryptDecrypt((WinCtx.FKey as TElWin32CryptoKey).FHandle, IntPtr.Zero, 1, 0, data, ref Len) 
                            != 0)
                        {
                            System.Runtime.InteropServices.Marshal.Copy(data, OutBuffer,
                                OutStartIndex,
                                (int) Len);
                            OutSize = (int) Len;
                            Result = true;
                        }
                        System.Runtime.InteropServices.Marshal.FreeCoTaskMem(data);
                    }
                } else {
                        // CNG variant with the key's FCNGKeyHandle, following the same padding and
                        // status rules as the certificate CNG branches.
                        SourceSize = (uint) OutSize;
                        SBUtils.__Global.SetLength(ref AESData, (int)SourceSize);
        
                        h1 = System.Runtime.InteropServices.GCHandle.Alloc(Buffer, System.Runtime.InteropServices.GCHandleType.Pinned);
                        try
                        {
                            pInBuffer = System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(Buffer, StartIndex);
                            h2 = System.Runtime.InteropServices.GCHandle.Alloc(AESData, System.Runtime.InteropServices.GCHandleType.Pinned);
                            try
                            {
                                pOutBuffer = System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(AESData, 0);
                                
                                uint padding = 0;
                                if (WinCtx.FUseOAEP)
                                {
                                        padding = 4;
                                        __Global.PrepareOAEPPadInfo(WinCtx, ref Ti_BCRYPT_OAEP_PADDING_INFO, ref Label, ref Pars, ref h);
                                        pPars = Pars;
                                }
                                else
                                {
                                        padding = 2;
                                        pPars = IntPtr.Zero;
                                }
                                
                                Status = (int)SBWinCrypt.__Global.NCryptDecrypt((WinCtx.FKey as TElWin32CryptoKey).FCNGKeyHandle, pInBuffer, (uint)Size, pPars, pOutBuffer,
                                                            SourceSize, ref SourceSize, padding);
                            }
                            finally
                            {
                                h2.Free();
                                if (WinCtx.FUseOAEP)
                                {
                                        __Global.ReleaseOAEPPadInfo(ref h);
                                }
                            }
                        }
                        finally
                        {
                            h1.Free();
                        }
                        
                        if (Status == 0)
                        {
                            OutSize = (int)SourceSize;
                            SBUtils.__Global.SBMove(AESData, 0, OutBuffer, OutStartIndex, OutSize);                                                
                            Result = true;
                        }
                        else
                        {
                            FLastSigningErrorCode = (uint)Status;
                            FLastSigningError = string.Format("Win32 error: {0}", Status);
                        }
                }
            }
            return Result;
        }
        
        /// <summary>
        /// Performs OAEP decryption in software. The key's secret is exported and imported into a
        /// key on another provider, chosen by the manager for decryption with algorithm 29697,
        /// which then decrypts using OAEP parameters taken from the context. Returns false with
        /// OutSize set when the buffer is short. Throws when the key cannot be exported.
        /// </summary>
        protected internal bool DecryptPKIOAEP(TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Size, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize)
        {
            TElWin32CryptoProvider __with1 = this;
            wrapper_SB_DECRYPTPKI_OAEP_IMPL Impl = default(wrapper_SB_DECRYPTPKI_OAEP_IMPL);
            int NeededSize;
            bool Result;
            Result = false;
            // The required size is the key length in bytes plus one. For example, Bits = 2048
            // gives 256 + 1 = 257.
            NeededSize = ((Context as TElWin32CryptoContext).FKey.Bits >> 3) + 1;
            if (OutSize < NeededSize)
            {
                OutSize = NeededSize;
                return Result;
            }

            Impl.WinCtx = Context as TElWin32CryptoContext;
            if (!Impl.WinCtx.FKey.IsExportable)
            {
                throw new EElWin32CryptoProviderError(88107, "Failed to export secret key");
            }

            Impl.Pars = new TElCPParameters();
            try
            {
                // Fills Pars with the prefix flag, hash OIDs and the OAEP scheme before the
                // provider search, because GetSuitableProvider receives these parameters.
                Prepare_TElCPParameters_DecryptPKIOAEP(ref Impl);
                {
                    TElCustomCryptoProvider SymProv = __with1.ReturnCryptoProviderManager().GetSuitableProvider(2, 29697, 0, Impl.WinCtx.FKey, Impl.Pars);
                    {
                        TElCustomCryptoKey SymKey = SymProv.CreateKey(29697, 0, (TElCPParameters) null);
                        try
                        {
                            int SecretSize;
                            byte[] Bits = null;
                            SecretSize = 0;
                            // The first ExportSecret call reports the secret size into SecretSize.
                            // Bits is then sized to it, and the second call fills it.
                            Impl.WinCtx.FKey.ExportSecret(ref Bits, 0, ref SecretSize, null);
                            SBUtils.__Global.SetLength(ref Bits, SecretSize);
                            Impl.WinCtx.FKey.ExportSecret(ref Bits, 0, ref SecretSize, null);
                            SymKey.ImportSecret(Bits, 0, SecretSize, null);
                            // The ciphertext is passed in its given byte order, with no reversal,
                            // since the other provider works on the plain buffer.
                            SymProv.Decrypt(29697, 0, SymKey, Buffer, StartIndex, Size, ref OutBuffer, OutStartIndex, ref OutSize, Impl.Pars, null, null);
                            Result = true;
                        }
                        finally
                        {
                            // The temporary key is released in finally even if import or
                            // decryption throws. Pars is freed by the outer finally.
                            SymProv.ReleaseKey(ref SymKey);
                        }
                    }
                }
            }
            finally
            {
                object __temp_object = Impl.Pars;
                SBUtils.__Global.FreeAndNil(ref __temp_object);
                Impl.Pars = (TElCPParameters) __temp_object;
            }
            return Result;
        }
        
        /// <summary>
        /// Produces a PSS signature in software, by the same export and import route as
        /// DecryptPKIOAEP. The manager is asked for a provider for operation 4 with algorithm
        /// 29697, and the PSS parameters come from Prepare_TElCPParameters_SignPKIPSS. Buffer is
        /// passed as the input to sign, since that preparation marks the input as a hash.
        /// </summary>
        protected internal bool SignPKIPSS(TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Size, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize)
        {
            TElWin32CryptoProvider __with1 = this;
            wrapper_SB_SIGNPKIPSS_IMPL Impl = default(wrapper_SB_SIGNPKIPSS_IMPL);
            int NeededSize;
            bool Result;
            Result = false;
            // Same size rule as DecryptPKIOAEP: a 2048-bit key needs 257 bytes, and a shorter
            // OutSize returns false with the requirement.
            NeededSize = ((Context as TElWin32CryptoContext).FKey.Bits >> 3) + 1;
            if (OutSize < NeededSize)
            {
                OutSize = NeededSize;
                return Result;
            }

            Impl.WinCtx = Context as TElWin32CryptoContext;
            if (!Impl.WinCtx.FKey.IsExportable)
            {
                throw new EElWin32CryptoProviderError(88107, "Failed to export secret key");
            }

            Impl.Pars = new TElCPParameters();
            try
            {
                Prepare_TElCPParameters_SignPKIPSS(ref Impl);
                {
                    TElCustomCryptoProvider SymProv = __with1.ReturnCryptoProviderManager().GetSuitableProvider(4, 29697, 0, Impl.WinCtx.FKey, Impl.Pars);
                    {
                        TElCustomCryptoKey SymKey = SymProv.CreateKey(29697, 0, (TElCPParameters) null);
                        try
                        {
                            int SecretSize;
                            byte[] Bits = null;
                            SecretSize = 0;
                            Impl.WinCtx.FKey.ExportSecret(ref Bits, 0, ref SecretSize, null);
                            SBUtils.__Global.SetLength(ref Bits, SecretSize);
                            Impl.WinCtx.FKey.ExportSecret(ref Bits, 0, ref SecretSize, null);
                            SymKey.ImportSecret(Bits, 0, SecretSize, null);
                            // Detached signing is requested. OutSize receives the length that the
                            // other provider writes.
                            SymProv.Sign(29697, SymKey, true, Buffer, StartIndex, Size, ref OutBuffer, OutStartIndex, ref OutSize, Impl.Pars, null, null);
                            Result = true;
                        }
                        finally
                        {
                            SymProv.ReleaseKey(ref SymKey);
                        }
                    }
                }
            }
            finally
            {
                object __temp_object = Impl.Pars;
                SBUtils.__Global.FreeAndNil(ref __temp_object);
                Impl.Pars = (TElCPParameters) __temp_object;
            }
            return Result;
        }
        
        /// <summary>
        /// Checks SigBuffer against HashBuffer with the context's key. The signature is first
        /// reshaped into the form the native API wants, the library hash constant is mapped to a
        /// native one, and the check then runs through CryptoAPI or, for EC keys, CNG. Returns 0 on
        /// a match, 1 or 2 for the specific native codes tested below, and 3 otherwise. Unexpected
        /// CryptoAPI errors are thrown.
        /// </summary>
        protected internal int VerifyPKI(TElCustomCryptoContext Context, byte[] HashBuffer, byte[] SigBuffer)
        {
            TElWin32CryptoProvider __with1 = this;
            int Result;
            TElWin32CryptoContext WCtx;
            TElWin32CryptoKey WKey;
            byte[] Data = null;
            int I;
            byte[] R = null;
            byte[] S = null;
            int RLen, SLen, LenI;
            uint LocalHashAlgorithm;
            IntPtr FHashHandle;
            int LocalError;
            IntPtr FKeyHandle;
            int LastError;
            IntPtr FProviderHandle;
            bool ReleaseCtx, DestroyKey;
            int SigLen;
            System.Runtime.InteropServices.GCHandle hData, hSig;
            uint RetVal;
            byte[] TmpHash;
            uint FInKeySpec, FOutKeySpec;
            bool IsECKey;
            IntPtr CNGKeyHandle;
            uint CNGRetVal;
            IntPtr CNGProvider;
            byte[] KeyBlob;

            FHashHandle = IntPtr.Zero;
            CNGKeyHandle = IntPtr.Zero;
            CNGProvider = IntPtr.Zero;

            if (!(Context is TElWin32CryptoContext))
            {
                throw new EElWin32CryptoProviderError(88074, "Invalid context");
            }

            // 3 is the default result, kept when no branch sets another value.
            Result = 3;
            WCtx = Context as TElWin32CryptoContext;
            SigLen = SigBuffer == null ? 0 : SigBuffer.Length;
            IsECKey = false;
            if (__Global.IsECAlgorithm(Context.Algorithm))
            {
                IsECKey = true;
                TmpHash = SBUtils.__Global.CloneArray(HashBuffer, 0, HashBuffer == null ? 0 : HashBuffer.Length);
                if (!WCtx.FPlainECDSA)
                {
                    // ECDSA signatures come as SEQUENCE { INTEGER, INTEGER } and are
                    // converted to the plain R || S form expected by the native API
                    RLen = 0;
                    SLen = 0;
                    // The first DecodeSignature call fills RLen and SLen. R and S are sized to
                    // them, and the second call decodes, throwing if the encoding is bad.
                    SBDSA.__Global.DecodeSignature(SigBuffer, ref R, ref RLen, ref S, ref SLen);
                    SBUtils.__Global.SetLength(ref R, RLen);
                    SBUtils.__Global.SetLength(ref S, SLen);
                    if (!SBDSA.__Global.DecodeSignature(SigBuffer, ref R, ref RLen, ref S, ref SLen))
                    {
                        throw new EElWin32CryptoProviderError("Bad signature formatting");
                    }
                    // Leading zero bytes are trimmed, so the DER sign byte does not add to the
                    // width of R or S. The two are then left-padded to the key width and joined
                    // as R || S.
                    R = __Global.TrimParam(R);
                    S = __Global.TrimParam(S);
                    RLen = R == null ? 0 : R.Length;
                    SLen = S == null ? 0 : S.Length;
                    // The width is the key size in bytes, unless R or S is longer. For example, a
                    // 256-bit key gives 32 bytes, so a trimmed 31-byte R goes to Data[1..31] with
                    // Data[0] = 0, and S fills bytes 32 to 63 the same way.
                    LenI = Math.Max((WCtx.FKey.Bits + 7) >> 3, Math.Max(RLen, SLen));
                    SBUtils.__Global.SetLength(ref Data, LenI + LenI);
                    SBUtils.__Global.FillChar(Data, Data == null ? 0 : Data.Length, 0, 0);
                    for (I = 0; I <= RLen - 1; I++)
                    {
                        Data[LenI - RLen + I] = R[I];
                    }
                    for (I = 0; I <= SLen - 1; I++)
                    {
                        Data[LenI + LenI - SLen + I] = S[I];
                    }
                }
                else
                {
                    // A plain-form signature is already laid out as R followed by S and is passed
                    // on unchanged.
                    Data = SBUtils.__Global.CloneArray(SigBuffer, 0, SigLen);
                }
            }
            else if (Context.Algorithm != 29698)
            {
                // Other non-EC signatures are reversed into little-endian for
                // CryptVerifySignature. For example, 0A 0B 0C becomes 0C 0B 0A.
                SBUtils.__Global.SetLength(ref Data, SigLen);
                for (I = 0; I <= SigLen - 1; I++)
                {
                    Data[I] = SigBuffer[SigLen - I - 1];
                }
                // Without the algorithm prefix, the hash may be wrapped in an ASN.1 structure.
                // TryDecodeASN1EncodedHash unwraps it and may also replace WCtx.FHashAlgorithm
                // with the algorithm found inside.
                if (!WCtx.FUseAlgorithmPrefix)
                {
                    TmpHash = __with1.TryDecodeASN1EncodedHash(HashBuffer, ref WCtx.FHashAlgorithm);
                }
                else
                {
                    TmpHash = SBUtils.__Global.CloneArray(HashBuffer, 0, HashBuffer == null ? 0 : HashBuffer.Length);
                }
            }
            else
            {
                RLen = 0;
                SLen = 0;
                SBDSA.__Global.DecodeSignature(SigBuffer, ref R, ref RLen, ref S, ref SLen);
                SBUtils.__Global.SetLength(ref R, RLen);
                SBUtils.__Global.SetLength(ref S, SLen);
                if (!SBDSA.__Global.DecodeSignature(SigBuffer, ref R, ref RLen, ref S, ref SLen))
                {
                    throw new EElWin32CryptoProviderError(88110, "Bad signature formatting");
                }
                R = __Global.TrimParam(R);
                S = __Global.TrimParam(S);
                // Algorithm 29698 uses a fixed 40-byte, zero-filled layout: R reversed into bytes
                // 0 to 19 and S reversed into bytes 20 to 39. For example, a trimmed 19-byte R
                // fills bytes 0 to 18, and byte 19 stays 0.
                SBUtils.__Global.SetLength(ref Data, 40);
                SBUtils.__Global.FillChar(Data, Data == null ? 0 : Data.Length, 0, 0);
                LenI = R == null ? 0 : R.Length;
                for (I = 0; I <= LenI - 1; I++)
                {
                    Data[I] = R[LenI - I - 1];
                }
                LenI = S == null ? 0 : S.Length;
                for (I = 0; I <= LenI - 1; I++)
                {
                    Data[20 + I] = S[LenI - I - 1];
                }
                TmpHash = SBUtils.__Global.CloneArray(HashBuffer, 0, HashBuffer == null ? 0 : HashBuffer.Length);
            }

            // Maps the library hash constant to the value passed to CryptCreateHash. Any other
            // hash constant throws here, before any native handle is opened.
            switch (WCtx.FHashAlgorithm)
            {
                case 28929:
                    LocalHashAlgorithm = 32772;
                    break;
                case 28930:
                    LocalHashAlgorithm = 32771;
                    break;
                case 28931:
                    LocalHashAlgorithm = 32769;
                    break;
                case 28932:
                    LocalHashAlgorithm = 32780;
                    break;
                case 28933:
                    LocalHashAlgorithm = 32781;
                    break;
                case 28934:
                    LocalHashAlgorithm = 32782;
                    break;
                case 28939:
                    LocalHashAlgorithm = 32776;
                    break;
                case 28940:
                    LocalHashAlgorithm = 32798;
                    break;
                default:
                    throw new EElWin32CryptoProviderError(88081, "Unsupported hash algorithm ({0})", WCtx.FHashAlgorithm);
            }

            LocalError = 0;
            WKey = WCtx.FKey as TElWin32CryptoKey;
            // A key that already holds a provider uses it without releasing it afterwards.
            // Otherwise a public-key context is obtained from the certificate, which this method
            // releases in the finally below.
            FProviderHandle = WKey.FProv;
            if (FProviderHandle != IntPtr.Zero)
            {
                ReleaseCtx = false;
                FInKeySpec = WKey.FCachedKeySpec;
                // A cached key spec other than 1 or 2 is replaced by 2, so the two-spec lookup
                // below always has a valid first value.
                if ((FInKeySpec != 2) && (FInKeySpec != 1))
                {
                    FInKeySpec = 2;
                }
            }
            else
            {
                WKey.AcquireCertificateContextPub(ref FProviderHandle);
                FInKeySpec = WKey.FLastPubKeySpec;
                ReleaseCtx = true;
            }

            // CryptoAPI is used only for a provider handle that is neither CNG nor EC. EC keys go
            // to the CNG branch, and anything else throws.
            if (FProviderHandle != IntPtr.Zero && !WKey.IsCNGKey() && !IsECKey)
            {
                // The other of the two specs, used as a second try when getting the key pair fails
                // with the first.
                if (FInKeySpec == 2)
                {
                    FOutKeySpec = 1;
                }
                else
                {
                    FOutKeySpec = 2;
                }
                try
                {
                    if (SBWinCrypt.__Global.CryptCreateHash(FProviderHandle, LocalHashAlgorithm, IntPtr.Zero, 0, ref FHashHandle) != 0)
                    {
                        try
                        {
                            hData = System.Runtime.InteropServices.GCHandle.Alloc(TmpHash, System.Runtime.InteropServices.GCHandleType.Pinned);
                            try
                            {
                                // The precomputed TmpHash is handed to the hash object, so
                                // CryptVerifySignature checks it without any data being hashed
                                // here.
                                RetVal = SBWinCrypt.__Global.CryptSetHashParam(FHashHandle, 2, System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(TmpHash, 0), 0);
                            }
                            finally
                            {
                                hData.Free();
                            }
                            if (RetVal != 0)
                            {
                                FKeyHandle = WKey.FHandle;
                                // The key's own handle is used as is and not destroyed. A handle
                                // fetched from the container is destroyed in the finally below.
                                if (FKeyHandle != IntPtr.Zero)
                                {
                                    DestroyKey = false;
                                }
                                else
                                {
                                    FKeyHandle = IntPtr.Zero;
                                    // Tries FInKeySpec and then FOutKeySpec. If both fail,
                                    // FKeyHandle is reset to zero, DestroyKey stays false and
                                    // verification proceeds with a zero key handle.
                                    if (SBWinCrypt.__Global.CryptGetUserKey(FProviderHandle, FInKeySpec, ref FKeyHandle) == 0 &&
                                        SBWinCrypt.__Global.CryptGetUserKey(FProviderHandle, FOutKeySpec, ref FKeyHandle) == 0)
                                    {
                                        FKeyHandle = IntPtr.Zero;
                                    }
                                    DestroyKey = FKeyHandle != IntPtr.Zero;
                                }
                                try
                                {
                                    hData = System.Runtime.InteropServices.GCHandle.Alloc(Data, System.Runtime.InteropServices.GCHandleType.Pinned);
                                    try
                                    {
                                        RetVal = SBWinCrypt.__Global.CryptVerifySignature(FHashHandle,
                                            System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(Data, 0),
                                            (uint)(Data == null ? 0 : Data.Length), FKeyHandle, IntPtr.Zero, 0);
                                    }
                                    finally
                                    {
                                        hData.Free();
                                    }
                                    if (RetVal != 0)
                                    {
                                        Result = 0;
                                    }
                                    else
                                    {
                                        LastError = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                                        // This native code becomes result 1. Any other failure
                                        // code is kept in LocalError and thrown once the handles
                                        // are released.
                                        if (LastError == -2146893818)
                                        {
                                            Result = 1;
                                        }
                                        else
                                        {
                                            LocalError = LastError;
                                        }
                                    }
                                }
                                finally
                                {
                                    if (DestroyKey)
                                    {
                                        SBWinCrypt.__Global.CryptDestroyKey(FKeyHandle);
                                    }
                                }
                            }
                            else
                            {
                                LocalError = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                            }
                        }
                        finally
                        {
                            SBWinCrypt.__Global.CryptDestroyHash(FHashHandle);
                        }
                    }
                    else
                    {
                        LocalError = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                    }
                }
                finally
                {
                    // Only a context obtained by AcquireCertificateContextPub above is released. A
                    // provider owned by the key is left open.
                    if (ReleaseCtx)
                    {
                        if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
                            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, 
                                @"Base", @"SBCryptoProvWin32", @"TElWin32CryptoKey", @"VerifyPKI", 
                                @"Releasing context (21)");
                        }
                        if (FProviderHandle != IntPtr.Zero)
                        {
                            SBWinCrypt.__Global.CryptReleaseContext(FProviderHandle, 0);
                        }
                    }
                }
                if (LocalError != 0)
                {
                    // Thrown after all cleanup, so a native failure other than the mapped code
                    // reaches the caller as an exception, not as a result value.
                    throw new EElWin32CryptoProviderError(88265, LocalError, "Win32 error: {0}", LocalError);
                }
            }
            else if (__Global.IsECAlgorithm(Context.Algorithm))
            {
                // CNG route for EC keys. Without a CNG handle on the key, its public blob is
                // imported into the software storage provider. DestroyKey and ReleaseCtx record
                // what was created here and must be freed.
                DestroyKey = false;
                ReleaseCtx = false;
                try
                {
                    if (WKey.FCNGKeyHandle == IntPtr.Zero)
                    {
                        CNGRetVal = SBWinCrypt.__Global.NCryptOpenStorageProvider(ref CNGProvider, "Microsoft Software Key Storage Provider", 0);
                        if (CNGRetVal == 0)
                        {
                            ReleaseCtx = true;
                            // SaveCNGPublicKeyBlob supplies the blob in the format named by the
                            // import call.
                            KeyBlob = WKey.SaveCNGPublicKeyBlob();
                            hData = System.Runtime.InteropServices.GCHandle.Alloc(KeyBlob, System.Runtime.InteropServices.GCHandleType.Pinned);
                            try
                            {
                                CNGRetVal = SBWinCrypt.__Global.NCryptImportKey(CNGProvider, IntPtr.Zero, "ECCPUBLICBLOB", IntPtr.Zero, ref CNGKeyHandle,
                                    System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(KeyBlob, 0),
                                    (uint)(KeyBlob == null ? 0 : KeyBlob.Length), 0);
                            }
                            finally
                            {
                                hData.Free();
                            }
                            if (CNGRetVal == 0)
                            {
                                DestroyKey = true;
                            }
                        }
                    }
                    else
                    {
                        // The key's own CNG handle and the provider handle are borrowed. Neither
                        // flag is set, so the finally does not free them.
                        CNGProvider = FProviderHandle;
                        CNGKeyHandle = WKey.FCNGKeyHandle;
                        CNGRetVal = 0;
                    }

                    if (CNGRetVal == 0)
                    {
                        hData = System.Runtime.InteropServices.GCHandle.Alloc(Data, System.Runtime.InteropServices.GCHandleType.Pinned);
                        try
                        {
                            hSig = System.Runtime.InteropServices.GCHandle.Alloc(TmpHash, System.Runtime.InteropServices.GCHandleType.Pinned);
                            try
                            {
                                CNGRetVal = SBWinCrypt.__Global.NCryptVerifySignature(CNGKeyHandle, IntPtr.Zero,
                                    System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(TmpHash, 0),
                                    (uint)(TmpHash == null ? 0 : TmpHash.Length),
                                    System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(Data, 0),
                                    (uint)(Data == null ? 0 : Data.Length), 0);
                            }
                            finally
                            {
                                hSig.Free();
                            }
                        }
                        finally
                        {
                            hData.Free();
                        }
                        // Status 0 gives 0, the two codes tested here give 1 and 2, and any other
                        // status gives 3. The CNG route does not throw on a failed check.
                        if (CNGRetVal == 0)
                        {
                            Result = 0;
                        }
                        else if (CNGRetVal == 2148073478u)
                        {
                            Result = 1;
                        }
                        else if (CNGRetVal == 2148073510u)
                        {
                            Result = 2;
                        }
                        else
                        {
                            Result = 3;
                        }
                    }
                    else
                    {
                        // Reached only when opening the storage provider or importing the blob
                        // failed.
                        throw new EElWin32CryptoProviderError("Unsupported public key format");
                    }
                }
                finally
                {
                    if (DestroyKey)
                    {
                        SBWinCrypt.__Global.NCryptFreeObject(CNGKeyHandle);
                    }
                    if (ReleaseCtx)
                    {
                        SBWinCrypt.__Global.NCryptFreeObject(CNGProvider);
                    }
                }
            }
            else
            {
                // Reached when there is no provider handle, or when a CNG key is not an EC key.
                // Both throw with provider type 0 and an empty name.
                throw new EElWin32CryptoProviderError(88266, "Failed to acquire provider context. Provider type: {0}, name: {1}.", 0, "");
            }
            return Result;
        }

        /// <summary>
        /// Unwraps a hash that comes inside an ASN.1 structure: one element of tag 48 holding a
        /// tag-48 algorithm identifier and a tag-4 element. It returns the tag-4 content and sets
        /// DefHashAlgorithm from the identifier when it is recognised. Any mismatch returns an
        /// unchanged copy of the input and leaves DefHashAlgorithm alone, so raw hashes pass
        /// through.
        /// </summary>
        protected internal byte[] TryDecodeASN1EncodedHash(byte[] HashBuffer, ref int DefHashAlgorithm)
        {
            SBASN1Tree.TElASN1ConstrainedTag Tag, SeqTag;
            byte[] AlgOID = null;
            byte[] AlgParams = null;
            int HashAlgorithm;
            byte[] Result;

            // The fallback result is prepared first, so every early return inside the try gives
            // back the input copy.
            Result = SBUtils.__Global.CloneArray(HashBuffer, 0, HashBuffer == null ? 0 : HashBuffer.Length);
            Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
            try
            {
                if (!Tag.LoadFromBuffer(HashBuffer))
                {
                    return Result;
                }
                if ((Tag.Count != 1) || !Tag.GetField(0).CheckType(48, true))
                {
                    return Result;
                }
                SeqTag = (SBASN1Tree.TElASN1ConstrainedTag)Tag.GetField(0);
                if ((SeqTag.Count != 2) || !SeqTag.GetField(0).CheckType(48, true) || !SeqTag.GetField(1).CheckType(4, false))
                {
                    return Result;
                }
                if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(SeqTag.GetField(0), ref AlgOID, ref AlgParams, false) != 0)
                {
                    return Result;
                }
                // A signature-algorithm OID is reduced to its hash algorithm. A result of 32767
                // means no match, and DefHashAlgorithm keeps its value.
                HashAlgorithm = SBConstants.__Global.GetAlgorithmByOID(AlgOID, true);
                if (!SBConstants.__Global.IsHashAlgorithm(HashAlgorithm))
                {
                    HashAlgorithm = SBConstants.__Global.GetHashAlgorithmBySigAlgorithm(HashAlgorithm);
                }
                if (HashAlgorithm != 32767)
                {
                    DefHashAlgorithm = HashAlgorithm;
                }
                Result = ((SBASN1Tree.TElASN1SimpleTag)SeqTag.GetField(1)).Content;
            }
            finally
            {
                // The parsed tree is freed in finally on every return path, including the early
                // ones.
                object __temp_object = Tag;
                SBUtils.__Global.FreeAndNil(ref __temp_object);
                Tag = (SBASN1Tree.TElASN1ConstrainedTag) __temp_object;
            }
            return Result;
        }

        /// <summary>
        /// Uses the provider's own manager when one is set, otherwise the global default. Delegated
        /// lookups and the OAEP and PSS helpers go through this.
        /// </summary>
        protected internal TElCustomCryptoProviderManager ReturnCryptoProviderManager()
        {
            if (FCryptoProviderManager != null)
            {
                return FCryptoProviderManager;
            }
            return SBCryptoProvManager.__Global.DefaultCryptoProviderManager();
        }

        /// <summary>
        /// DER-encodes R and S taken from sub-ranges of their arrays into Sig at SigIndex. The
        /// scratch buffer has SigSize bytes. If the encoding does not fit, Sig is left untouched,
        /// but SigSize is still set to the needed length, so callers can compare sizes to detect
        /// the shortfall. Scratch copies are released in finally.
        /// </summary>
        protected internal void EncodeECDSASignature(byte[] R, int RIndex, int RSize, byte[] S, int SIndex, int SSize, ref byte[] Sig, int SigIndex, ref int SigSize)
        {
            byte[] RCopy = null;
            byte[] SCopy = null;
            byte[] Encoded = null;
            int EncodedSize;
            try
            {
                RCopy = SBStrUtils.__Global.Copy(R, RIndex, RSize);
                SCopy = SBStrUtils.__Global.Copy(S, SIndex, SSize);
                SBUtils.__Global.SetLength(ref Encoded, SigSize);
                EncodedSize = SigSize;
                SBDSA.__Global.EncodeSignature(RCopy, SCopy, ref Encoded, ref EncodedSize);
                if (EncodedSize <= SigSize)
                {
                    SBUtils.__Global.SBMove(Encoded, 0, Sig, SigIndex, EncodedSize);
                }
                SigSize = EncodedSize;
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref RCopy);
                SBUtils.__Global.ReleaseArray(ref SCopy);
                SBUtils.__Global.ReleaseArray(ref Encoded);
            }
        }

        /// <summary>
        /// Decodes a DER signature into R and S at the given offsets. Both values are copied only
        /// if each fits its given size. RSize and SSize always return the decoded lengths, so a
        /// caller whose buffer is too small learns the sizes it needs.
        /// </summary>
        protected internal void DecodeECDSASignature(byte[] Sig, int SigIndex, int SigSize, ref byte[] R, int RIndex, ref int RSize, ref byte[] S, int SIndex, ref int SSize)
        {
            byte[] RBuf = null;
            byte[] SBuf = null;
            byte[] SigCopy = null;
            int RLen, SLen;
            try
            {
                SigCopy = SBStrUtils.__Global.Copy(Sig, SigIndex, SigSize);
                SBUtils.__Global.SetLength(ref RBuf, RSize);
                SBUtils.__Global.SetLength(ref SBuf, SSize);
                RLen = RSize;
                SLen = SSize;
                SBDSA.__Global.DecodeSignature(SigCopy, ref RBuf, ref RLen, ref SBuf, ref SLen);
                if ((RLen <= RSize) && (SLen <= SSize))
                {
                    SBUtils.__Global.SBMove(RBuf, 0, R, RIndex, RLen);
                    SBUtils.__Global.SBMove(SBuf, 0, S, SIndex, SLen);
                }
                RSize = RLen;
                SSize = SLen;
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref RBuf);
                SBUtils.__Global.ReleaseArray(ref SBuf);
                SBUtils.__Global.ReleaseArray(ref SigCopy);
            }
        }

        /// <summary>
        /// Gives this provider the Win32-specific options type that the other methods cast FOptions
        /// to.
        /// </summary>
        protected internal override TElCustomCryptoProviderOptions CreateOptions()
        {
            return new TElWin32CryptoProviderOptions();
        }

        /// <summary>
        /// Creates the lists and lock and sets the defaults. RefreshProviderInfos must come last
        /// because it fills FProviderInfos and reads the options.
        /// </summary>
        public override void Init()
        {
            FKeys = new ArrayList();
            FContexts = new ArrayList();
            FLock = new TElSharedResource();
            FTryEnhancedCryptoProvider = true;
            FNativeSizeCalculation = false;
            FWindowHandle = 0;
            FProviderInfos = new ArrayList();
            FLastSigningError = "";
            FLastSigningErrorCode = 0;
            RefreshProviderInfos();
        }

        /// <summary>
        /// Frees keys and contexts, then descriptors, and only then the lists and the lock, since
        /// the Clear methods still use them.
        /// </summary>
        public override void Deinit()
        {
            object __temp_object;
            ClearKeys();
            ClearContexts();
            ClearProviderInfos();
            __temp_object = FKeys;
            SBUtils.__Global.FreeAndNil(ref __temp_object);
            FKeys = (ArrayList) __temp_object;
            __temp_object = FContexts;
            SBUtils.__Global.FreeAndNil(ref __temp_object);
            FContexts = (ArrayList) __temp_object;
            __temp_object = FLock;
            SBUtils.__Global.FreeAndNil(ref __temp_object);
            FLock = (TElSharedResource) __temp_object;
            __temp_object = FProviderInfos;
            SBUtils.__Global.FreeAndNil(ref __temp_object);
            FProviderInfos = (ArrayList) __temp_object;
        }

        /// <summary>
        /// Registers this class as the default provider through the same path as
        /// MetaClass.SetAsDefault.
        /// </summary>
        public static void SetAsDefault()
        {
            InternalSetAsDefault(TElWin32CryptoProvider.MetaClass.Instance);
        }

        /// <summary>
        /// Reports whether any listed descriptor handles the algorithm in the given mode. Option
        /// gates come first, and FIPS filtering is applied to each descriptor. A MAC algorithm is
        /// checked as its underlying hash and also needs the descriptor to support 29448. Algorithm
        /// 28706 matches any symmetric algorithm a descriptor lists. Symmetric algorithms are
        /// accepted only in modes 0, 1 and 2.
        /// </summary>
        public override bool IsAlgorithmSupported(int Algorithm, int Mode)
        {
            TElWin32CryptoProviderOptions Opts;
            TElWin32ProviderInfo Info;
            TElWin32AlgorithmInfo AlgInfo;
            int I, J;
            bool IsMAC, IsGenericHMAC, IsGenericSymmetric;
            bool Result;

            Algorithm = SBConstants.__Global.NormalizeAlgorithmConstant(Algorithm);
            Opts = FOptions as TElWin32CryptoProviderOptions;
            // Turns the algorithm down when its category is disabled in the options, or when it
            // normalises to 32767.
            if ((SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm) && !Opts.FUseForSymmetricKeyOperations) ||
                ((SBConstants.__Global.IsHashAlgorithm(Algorithm) || SBConstants.__Global.IsMACAlgorithm(Algorithm)) && !Opts.FUseForHashingOperations) ||
                (SBConstants.__Global.IsPublicKeyAlgorithm(Algorithm) && !Opts.FUseForPublicKeyOperations) ||
                (Algorithm == 32767))
            {
                return false;
            }

            Result = false;
            if (SBConstants.__Global.IsMACAlgorithm(Algorithm))
            {
                IsMAC = true;
                IsGenericHMAC = Algorithm == 29448;
                // From here on, Algorithm is the underlying hash, so the descriptor scan below
                // compares hash entries.
                Algorithm = SBConstants.__Global.GetHashAlgorithmByHMACAlgorithm(Algorithm);
            }
            else
            {
                IsMAC = false;
                IsGenericHMAC = false;
            }

            if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm) && (Mode != 0) && (Mode != 1) && (Mode != 2))
            {
                return Result;
            }

            IsGenericSymmetric = Algorithm == 28706;
            for (I = 0; I <= FProviderInfos.Count - 1; I++)
            {
                Info = FProviderInfos[I] as TElWin32ProviderInfo;
                // In FIPS mode, descriptors registered as not compliant are skipped entirely.
                if (Opts.FFIPSMode && !Info.FFIPSCompliant)
                {
                    continue;
                }
                // A request for 29448 itself succeeds as soon as a descriptor supports 29448,
                // without scanning its algorithm list.
                if (IsMAC && IsGenericHMAC && Info.IsAlgorithmSupported(29448, 0, 0, Opts.FFIPSMode))
                {
                    Result = true;
                    break;
                }
                for (J = 0; J <= Info.FSupportedAlgorithms.Count - 1; J++)
                {
                    AlgInfo = Info.FSupportedAlgorithms[J] as TElWin32AlgorithmInfo;
                    // An entry matches when the algorithm is equal, the descriptor supports 29448
                    // for MAC requests, and the entry is FIPS compliant when FIPS mode is on.
                    if ((AlgInfo.FAlgorithm == Algorithm) &&
                        (!IsMAC || Info.IsAlgorithmSupported(29448, 0, 0, Opts.FFIPSMode)) &&
                        (!Opts.FFIPSMode || AlgInfo.FFIPSCompliant))
                    {
                        Result = true;
                        break;
                    }
                    if (IsGenericSymmetric && SBConstants.__Global.IsSymmetricKeyAlgorithm(AlgInfo.FAlgorithm))
                    {
                        Result = true;
                        break;
                    }
                }
                if (Result)
                {
                    break;
                }
            }
            return Result;
        }

        /// <summary>
        /// The OID is mapped with the true flag. An unknown OID falls into the 32767 rejection
        /// above.
        /// </summary>
        public override bool IsAlgorithmSupported(byte[] AlgOID, byte[] AlgParams, int Mode)
        {
            return IsAlgorithmSupported(SBConstants.__Global.GetAlgorithmByOID(AlgOID, true), Mode);
        }

        /// <summary>
        /// Same option gates as IsAlgorithmSupported. In addition, public-key operations 1, 5 and 6
        /// count as non-private and need FUseForNonPrivateOperations. The first descriptor
        /// supporting the algorithm, mode and operation under FIPS filtering decides, and the key
        /// must be null, a TElWin32CryptoKey, or belong to a MAC algorithm.
        /// </summary>
        public override bool IsOperationSupported(int Operation, int Algorithm, int Mode, TElCustomCryptoKey Key, TElCPParameters Params)
        {
            TElWin32CryptoProviderOptions Opts;
            TElWin32ProviderInfo Info;
            int I;
            bool Disabled, IsNonPrivateOperation;
            bool Result;

            Opts = FOptions as TElWin32CryptoProviderOptions;
            if ((SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm) && !Opts.FUseForSymmetricKeyOperations) ||
                ((SBConstants.__Global.IsHashAlgorithm(Algorithm) || SBConstants.__Global.IsMACAlgorithm(Algorithm)) && !Opts.FUseForHashingOperations) ||
                (SBConstants.__Global.IsPublicKeyAlgorithm(Algorithm) && !Opts.FUseForPublicKeyOperations))
            {
                Disabled = true;
            }
            else
            {
                IsNonPrivateOperation = SBConstants.__Global.IsPublicKeyAlgorithm(Algorithm) &&
                    ((Operation == 1) || (Operation == 5) || (Operation == 6));
                Disabled = IsNonPrivateOperation && !Opts.FUseForNonPrivateOperations;
            }
            if (Disabled)
            {
                return false;
            }

            Result = false;
            for (I = 0; I <= FProviderInfos.Count - 1; I++)
            {
                Info = FProviderInfos[I] as TElWin32ProviderInfo;
                if (Opts.FFIPSMode && !Info.FFIPSCompliant)
                {
                    continue;
                }
                // Operation 11 is checked with operation 0 and returns true at once, so it skips
                // the key-type check at the end.
                if (Operation == 11)
                {
                    if (Info.IsAlgorithmSupported(Algorithm, Mode, 0, Opts.FFIPSMode))
                    {
                        return true;
                    }
                }
                else if (Info.IsAlgorithmSupported(Algorithm, Mode, Operation, Opts.FFIPSMode))
                {
                    Result = true;
                    break;
                }
            }
            Result = Result && ((Key == null) || (Key is TElWin32CryptoKey) || SBConstants.__Global.IsMACAlgorithm(Algorithm));
            return Result;
        }

        /// <summary>
        /// The OID is resolved and checked with mode 0, whatever Mode the caller passed.
        /// </summary>
        public override bool IsOperationSupported(int Operation, byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TElCPParameters Params)
        {
            return IsOperationSupported(Operation, SBConstants.__Global.GetAlgorithmByOID(AlgOID, true), 0, Key, Params);
        }

        /// <summary>
        /// For a supported algorithm, the first descriptor holding algorithm info answers default
        /// key size, block size or digest size, each as an integer buffer. Other property IDs give
        /// an empty array. Unsupported algorithms are delegated to the manager.
        /// </summary>
        public override byte[] GetAlgorithmProperty(int Algorithm, int Mode, byte[] PropID)
        {
            TElWin32CryptoProvider __with1 = this;
            int I;
            TElWin32AlgorithmInfo AlgInfo;
            byte[] Result;
            if (IsAlgorithmSupported(Algorithm, Mode))
            {
                Result = SBUtils.__Global.EmptyArray();
                if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_ALGPROP_DEFAULT_KEY_SIZE) ||
                    SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE) ||
                    SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_ALGPROP_DIGEST_SIZE))
                {
                    for (I = 0; I <= FProviderInfos.Count - 1; I++)
                    {
                        AlgInfo = (FProviderInfos[I] as TElWin32ProviderInfo).GetAlgorithmInfo(Algorithm, Mode, 0, false, 0);
                        if (AlgInfo != null)
                        {
                            if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_ALGPROP_DEFAULT_KEY_SIZE))
                            {
                                Result = SBCryptoProvUtils.__Global.GetBufferFromInteger(AlgInfo.FDefaultKeySize);
                            }
                            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE))
                            {
                                Result = SBCryptoProvUtils.__Global.GetBufferFromInteger(AlgInfo.FDefaultBlockSize);
                            }
                            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_ALGPROP_DIGEST_SIZE))
                            {
                                Result = SBCryptoProvUtils.__Global.GetBufferFromInteger(AlgInfo.FBits);
                            }
                            break;
                        }
                    }
                }
            }
            else
            {
                Result = __with1.ReturnCryptoProviderManager().GetAlgorithmProperty(Algorithm, Mode, PropID);
            }
            return Result;
        }

        /// <summary>
        /// OID variant: answers only default key size and block size from the first descriptor with
        /// info. Other properties give an empty array, and unsupported OIDs are delegated to the
        /// manager.
        /// </summary>
        public override byte[] GetAlgorithmProperty(byte[] AlgOID, byte[] AlgParams, int Mode, byte[] PropID)
        {
            TElWin32CryptoProvider __with1 = this;
            int I;
            TElWin32AlgorithmInfo AlgInfo;
            int Algorithm;
            byte[] Result;
            if (IsAlgorithmSupported(AlgOID, AlgParams, Mode))
            {
                Result = SBUtils.__Global.EmptyArray();
                if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_ALGPROP_DEFAULT_KEY_SIZE) ||
                    SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE))
                {
                    Algorithm = SBConstants.__Global.GetAlgorithmByOID(AlgOID, false);
                    for (I = 0; I <= FProviderInfos.Count - 1; I++)
                    {
                        AlgInfo = (FProviderInfos[I] as TElWin32ProviderInfo).GetAlgorithmInfo(Algorithm, Mode, 0, false, 0);
                        if (AlgInfo != null)
                        {
                            if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_ALGPROP_DEFAULT_KEY_SIZE))
                            {
                                Result = SBCryptoProvUtils.__Global.GetBufferFromInteger(AlgInfo.FDefaultKeySize);
                            }
                            else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_ALGPROP_BLOCK_SIZE))
                            {
                                Result = SBCryptoProvUtils.__Global.GetBufferFromInteger(AlgInfo.FDefaultBlockSize);
                            }
                            break;
                        }
                    }
                }
            }
            else
            {
                Result = __with1.ReturnCryptoProviderManager().GetAlgorithmProperty(AlgOID, AlgParams, Mode, PropID);
            }
            return Result;
        }

        /// <summary>
        /// A supported algorithm reports class 3. Anything else is answered by the manager.
        /// </summary>
        public override int GetAlgorithmClass(int Algorithm)
        {
            if (IsAlgorithmSupported(Algorithm, 0))
            {
                return 3;
            }
            return ReturnCryptoProviderManager().GetAlgorithmClass(Algorithm);
        }

        public override int GetAlgorithmClass(byte[] AlgOID, byte[] AlgParams)
        {
            if (IsAlgorithmSupported(AlgOID, AlgParams, 0))
            {
                return 3;
            }
            return ReturnCryptoProviderManager().GetAlgorithmClass(AlgOID, AlgParams);
        }

        /// <summary>
        /// Returns the shared instance from the global accessor rather than this object.
        /// </summary>
        public override TElCustomCryptoProvider GetDefaultInstance()
        {
            return __Global.Win32CryptoProvider();
        }

        /// <summary>
        /// Creates an empty key object for a supported algorithm. Key material comes later through
        /// the key itself. The key is tracked when StoreKeys is set, and an unsupported algorithm
        /// throws.
        /// </summary>
        public override TElCustomCryptoKey CreateKey(int Algorithm, int Mode, TElCPParameters Params = null)
        {
            TElCustomCryptoKey Result;
            if (IsAlgorithmSupported(Algorithm, Mode))
            {
                TElWin32CryptoKey __with1 = new TElWin32CryptoKey(this);
                Result = __with1;
                __with1.FAlgorithm = Algorithm;
                if (FOptions.StoreKeys)
                {
                    FLock.WaitToWrite();
                    try
                    {
                        FKeys.Add(Result);
                    }
                    finally
                    {
                        FLock.Done();
                    }
                }
            }
            else
            {
                throw new EElWin32CryptoProviderError(88081, "Unsupported algorithm ({0})", Algorithm);
            }
            return Result;
        }

        /// <summary>
        /// OID variant. Support is checked with mode 0, and FAlgorithm is taken with the false flag
        /// of GetAlgorithmByOID.
        /// </summary>
        public override TElCustomCryptoKey CreateKey(byte[] AlgOID, byte[] AlgParams, TElCPParameters Params = null)
        {
            TElCustomCryptoKey Result;
            if (IsAlgorithmSupported(AlgOID, AlgParams, 0))
            {
                TElWin32CryptoKey __with1 = new TElWin32CryptoKey(this);
                Result = __with1;
                __with1.FAlgorithm = SBConstants.__Global.GetAlgorithmByOID(AlgOID, false);
                if (FOptions.StoreKeys)
                {
                    FLock.WaitToWrite();
                    try
                    {
                        FKeys.Add(Result);
                    }
                    finally
                    {
                        FLock.Done();
                    }
                }
            }
            else
            {
                throw new EElWin32CryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
            }
            return Result;
        }

        /// <summary>
        /// Clones only keys that OwnsObject accepts. The clone is tracked once, since IndexOf stops
        /// a duplicate entry if the clone reuses a tracked object.
        /// </summary>
        public override TElCustomCryptoKey CloneKey(TElCustomCryptoKey Key)
        {
            TElCustomCryptoKey Result;
            if (!OwnsObject(Key))
            {
                throw new EElWin32CryptoProviderError(88070, "Invalid key material");
            }
            Result = Key.Clone(null);
            if (FOptions.StoreKeys)
            {
                FLock.WaitToWrite();
                try
                {
                    if (FKeys.IndexOf(Result) < 0)
                    {
                        FKeys.Add(Result);
                    }
                }
                finally
                {
                    FLock.Done();
                }
            }
            return Result;
        }

        /// <summary>
        /// A key not owned by this provider is ignored, and the caller's reference is left
        /// unchanged. Otherwise the key is dropped from tracking under the lock, disposed and
        /// freed, and the caller's variable receives what FreeAndNil writes back.
        /// </summary>
        public override void ReleaseKey(ref TElCustomCryptoKey Key)
        {
            int Index;
            if (OwnsObject(Key))
            {
                FLock.WaitToWrite();
                try
                {
                    Index = FKeys.IndexOf(Key);
                    if (Index >= 0)
                    {
                        FKeys.RemoveAt(Index);
                    }
                }
                finally
                {
                    FLock.Done();
                }
                if (Key is TElWin32CryptoKey)
                {
                    (Key as TElWin32CryptoKey).SecurityCriticalDispose();
                }
                object __temp_object = Key;
                SBUtils.__Global.FreeAndNil(ref __temp_object);
                Key = (TElCustomCryptoKey) __temp_object;
            }
        }

        /// <summary>
        /// Not supported, so every call throws.
        /// </summary>
        public override void DeleteKey(ref TElCustomCryptoKey Key)
        {
            throw new EElWin32CryptoProviderError(88066, "Feature not available");
        }

        /// <summary>
        /// Unwraps a session key encrypted to the certificate key in Key. The ciphertext is
        /// reversed, framed into an import blob with the algorithm IDs and imported with the
        /// private key as the unwrapping key. The result is a new tracked key that owns the session
        /// handle and the provider context. Throws when the certificate context cannot be obtained
        /// or the import fails.
        /// </summary>
        public override TElCustomCryptoKey DecryptKey(byte[] EncKey, int EncKeyStartIndex, int EncKeySize, byte[] EncKeyAlgOID, byte[] EncKeyAlgParams, TElCustomCryptoKey Key, byte[] KeyAlgOID, byte[] KeyAlgParams, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            TElWin32CryptoProvider __with1 = this;
            int I;
            IntPtr CertCtx, Prov, ProvData, PrivKey;
            uint PropSize;
            System.Runtime.InteropServices.GCHandle hSpec, hBlob;
            uint RetVal;
            TElWin32CryptoKey WinKey, NewKey;
            uint ImportResult, KeySpec;
            byte[] KeyAlgBlob, EncAlgBlob, ReversedKey, Blob;
            IntPtr SessionKey;
            int EffectiveKeyLength;
            byte[] IV;
            TElCPParameters Pars;
            uint ProvKeySpec;
            TElCustomCryptoKey Result;

            PrivKey = IntPtr.Zero;
            ReversedKey = null;
            SessionKey = IntPtr.Zero;
            EffectiveKeyLength = 0;
            IV = null;
            if (!(Key is TElWin32CryptoKey))
            {
                throw new EElWin32CryptoProviderError(88070, "Unsupported key material");
            }
            WinKey = Key as TElWin32CryptoKey;
            CertCtx = WinKey.FCertContext;
            ImportResult = 0;
            Result = null;
            ProvKeySpec = 0;
            Prov = IntPtr.Zero;
            ProvData = IntPtr.Zero;
            // ObtainCertificateContext opens the certificate's provider into Prov, using context
            // caching when the key allows it. A false result throws at the end of the method.
            if (WinKey.ObtainCertificateContext(ref Prov, ref ProvKeySpec, ref ProvData, false, WinKey.IsContextCachingEnabled()))
            {
                try
                {
                    // The native call writes into a pinned array, and KeySpec takes the value read
                    // from it. KeySpec stays 0 when the call fails.
                    PropSize = 4;
                    KeySpec = 0;
                    uint[] SpecBuf = new uint[1];
                    hSpec = System.Runtime.InteropServices.GCHandle.Alloc(SpecBuf, System.Runtime.InteropServices.GCHandleType.Pinned);
                    RetVal = SBWinCrypt.__Global.CertGetCertificateContextProperty(CertCtx, 6, hSpec.AddrOfPinnedObject(), ref PropSize);
                    if (RetVal != 0)
                    {
                        KeySpec = SpecBuf[0];
                    }
                    hSpec.Free();
                    // KeySpec comes from certificate property 6. If that read fails, KeySpec is 0
                    // when it reaches CryptGetUserKey.
                    if (SBWinCrypt.__Global.CryptGetUserKey(Prov, KeySpec, ref PrivKey) != 0)
                    {
                        try
                        {
                            // GetALGIDBlob throws for algorithms outside its table, so an
                            // unsupported wrapping or key algorithm stops here.
                            KeyAlgBlob = GetALGIDBlob(SBConstants.__Global.GetOIDByAlgorithm(WinKey.Algorithm));
                            EncAlgBlob = GetALGIDBlob(EncKeyAlgOID);
                            // The encrypted key is reversed into little-endian order for the
                            // native import. For example, 0A 0B becomes 0B 0A.
                            SBUtils.__Global.SetLength(ref ReversedKey, EncKeySize);
                            for (I = 0; I <= EncKeySize - 1; I++)
                            {
                                ReversedKey[I] = EncKey[EncKeyStartIndex + EncKeySize - I - 1];
                            }
                            // The blob is BLOB_ID_AND_RESERVED, then the algorithm ID of the
                            // encrypted key, then the ID of the wrapping key's algorithm, then the
                            // reversed key bytes.
                            Blob = SBUtils.__Global.SBConcatMultipleArrays(new byte[][] { (byte[])__Global.BLOB_ID_AND_RESERVED, EncAlgBlob, KeyAlgBlob, ReversedKey });
                            hBlob = System.Runtime.InteropServices.GCHandle.Alloc(Blob, System.Runtime.InteropServices.GCHandleType.Pinned);
                            try
                            {
                                // The private key is passed as the unwrapping key, and flag value
                                // 16 is passed as is. Zero in ImportResult marks failure.
                                ImportResult = SBWinCrypt.__Global.CryptImportKey(Prov,
                                    System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(Blob, 0),
                                    (uint)(Blob == null ? 0 : Blob.Length), PrivKey, 16, ref SessionKey);
                            }
                            finally
                            {
                                hBlob.Free();
                            }
                            if (ImportResult == 0)
                            {
                                throw new EElWin32CryptoProviderError("Key decryption failed");
                            }
                            // Reads the effective key length and IV from the algorithm parameters.
                            // The length is used only for the RC2-CBC OID, and the IV for every
                            // OID except RC4.
                            SBCryptoProvUtils.__Global.ExtractSymmetricCipherParams(EncKeyAlgOID, EncKeyAlgParams, ref EffectiveKeyLength, ref IV);
                            Pars = new TElCPParameters();
                            try
                            {
                                if (SBUtils.__Global.CompareContent(EncKeyAlgOID, SBConstants.__Global.SB_OID_RC2_CBC))
                                {
                                    Pars.Add((byte[])SBCryptoProv.__Global.SB_KEYPROP_EFFECTIVE_KEY_LENGTH, SBCryptoProvUtils.__Global.GetBufferFromInteger(EffectiveKeyLength), 0);
                                }
                                // The new key takes over SessionKey and Prov, and FReleaseProv
                                // makes it responsible for releasing the context.
                                NewKey = __with1.InternalCreateKey(EncKeyAlgOID, EncKeyAlgParams, Pars) as TElWin32CryptoKey;
                                NewKey.FCertContext = IntPtr.Zero;
                                NewKey.FHandle = SessionKey;
                                NewKey.FProv = Prov;
                                NewKey.FReleaseProv = true;
                                // RC4 gets no IV, and every other algorithm receives the IV parsed
                                // above.
                                if (!SBUtils.__Global.CompareContent(EncKeyAlgOID, SBConstants.__Global.SB_OID_RC4))
                                {
                                    NewKey.IV = IV;
                                }
                            }
                            finally
                            {
                                object __temp_object = Pars;
                                SBUtils.__Global.FreeAndNil(ref __temp_object);
                                Pars = (TElCPParameters) __temp_object;
                            }
                            Result = NewKey;
                        }
                        finally
                        {
                            // The private key handle is destroyed once the import has used it,
                            // whether or not the later steps throw.
                            SBWinCrypt.__Global.CryptDestroyKey(PrivKey);
                        }
                    }
                }
                finally
                {
                    // Prov is released here only when the import failed. After a successful import
                    // the new key owns it.
                    if (ImportResult == 0)
                    {
                        if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
                            SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, 
                                @"Base", @"SBCryptoProvWin32", @"TElWin32CryptoKey", @"DecryptKey", 
                                @"Releasing context (14)");
                        }
                        if (Prov != IntPtr.Zero)
                        {
                            SBWinCrypt.__Global.CryptReleaseContext(Prov, 0);
                        }
                    }
                }
            }
            else
            {
                throw new EElWin32CryptoProviderError("Key decryption failed");
            }
            return Result;
        }

        /// <summary>
        /// Starts an encryption. The first descriptor whose algorithm info fits the algorithm,
        /// mode, FIPS mode and key size supplies the provider handle, and AcquireKeyObject binds
        /// the key to it. The new context is tracked when StoreKeys is set. Throws when the
        /// operation, key type or provider is unsupported.
        /// </summary>
        public override TElCustomCryptoContext EncryptInit(int Algorithm, int Mode, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            TElWin32CryptoProvider __with1 = this;
            IntPtr ProvHandle;
            TElWin32AlgorithmInfo AlgInfo;
            int I, KeyBits;
            TElCustomCryptoContext Result;
            if (IsOperationSupported(1, Algorithm, Mode, Key, Params))
            {
                if (!(Key is TElWin32CryptoKey))
                {
                    throw new EElWin32CryptoProviderError(88070, "Unsupported key material");
                }
                ProvHandle = IntPtr.Zero;
                AlgInfo = null;
                // Only symmetric keys pass their bit size, so a provider is chosen that supports
                // that key length. Public-key lookups pass 0.
                if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm))
                {
                    KeyBits = Key.Bits;
                }
                else
                {
                    KeyBits = 0;
                }
                for (I = 0; I <= FProviderInfos.Count - 1; I++)
                {
                    AlgInfo = (FProviderInfos[I] as TElWin32ProviderInfo).GetAlgorithmInfo(Algorithm, Mode, 1, (__with1.Options as TElWin32CryptoProviderOptions).FFIPSMode, KeyBits);
                    if (AlgInfo != null)
                    {
                        ProvHandle = (FProviderInfos[I] as TElWin32ProviderInfo).FProvHandle;
                        break;
                    }
                }
                // AlgInfo is used only when a descriptor matched, which this check confirms.
                if (ProvHandle == IntPtr.Zero)
                {
                    throw new EElWin32CryptoProviderError(88067, "Unsupported operation");
                }
                (Key as TElWin32CryptoKey).AcquireKeyObject(AlgInfo, Mode, ProvHandle);
                Result = new TElWin32CryptoContext(Algorithm, Mode, Key, TSBWin32CryptoContextOperation.ccoEncrypt, this, Params);
                if (FOptions.StoreKeys)
                {
                    FLock.WaitToWrite();
                    try
                    {
                        FContexts.Add(Result);
                    }
                    finally
                    {
                        FLock.Done();
                    }
                }
            }
            else
            {
                throw new EElWin32CryptoProviderError(88067, "Unsupported operation");
            }
            return Result;
        }

        /// <summary>
        /// The OID is mapped with the true flag and handled as the integer variant.
        /// </summary>
        public override TElCustomCryptoContext EncryptInit(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            return EncryptInit(SBConstants.__Global.GetAlgorithmByOID(AlgOID, true), Mode, Key, Params, ProgressFunc, ProgressData);
        }

        /// <summary>
        /// Decryption counterpart of EncryptInit. The descriptor lookup also passes operation 1, so
        /// provider choice matches that of encryption.
        /// </summary>
        public override TElCustomCryptoContext DecryptInit(int Algorithm, int Mode, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            TElWin32CryptoProvider __with1 = this;
            IntPtr ProvHandle;
            TElWin32AlgorithmInfo AlgInfo;
            int I, KeyBits;
            TElCustomCryptoContext Result;
            if (IsOperationSupported(2, Algorithm, Mode, Key, Params))
            {
                if (!(Key is TElWin32CryptoKey))
                {
                    throw new EElWin32CryptoProviderError(88070, "Unsupported key material");
                }
                ProvHandle = IntPtr.Zero;
                AlgInfo = null;
                if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm))
                {
                    KeyBits = Key.Bits;
                }
                else
                {
                    KeyBits = 0;
                }
                for (I = 0; I <= FProviderInfos.Count - 1; I++)
                {
                    AlgInfo = (FProviderInfos[I] as TElWin32ProviderInfo).GetAlgorithmInfo(Algorithm, Mode, 1, (__with1.Options as TElWin32CryptoProviderOptions).FFIPSMode, KeyBits);
                    if (AlgInfo != null)
                    {
                        ProvHandle = (FProviderInfos[I] as TElWin32ProviderInfo).FProvHandle;
                        break;
                    }
                }
                if (ProvHandle == IntPtr.Zero)
                {
                    throw new EElWin32CryptoProviderError(88067, "Unsupported operation");
                }
                (Key as TElWin32CryptoKey).AcquireKeyObject(AlgInfo, Mode, ProvHandle);
                Result = new TElWin32CryptoContext(Algorithm, Mode, Key, TSBWin32CryptoContextOperation.ccoDecrypt, this, Params);
                if (FOptions.StoreKeys)
                {
                    FLock.WaitToWrite();
                    try
                    {
                        FContexts.Add(Result);
                    }
                    finally
                    {
                        FLock.Done();
                    }
                }
            }
            else
            {
                throw new EElWin32CryptoProviderError(88067, "Unsupported operation");
            }
            return Result;
        }

        /// <summary>
        /// OID variant. Unlike EncryptInit's, it has its own body so the context is built from the
        /// OID and parameters themselves.
        /// </summary>
        public override TElCustomCryptoContext DecryptInit(byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            TElWin32CryptoProvider __with1 = this;
            IntPtr ProvHandle;
            TElWin32AlgorithmInfo AlgInfo;
            int I, KeyBits, Algorithm;
            TElCustomCryptoContext Result;
            if (IsOperationSupported(2, AlgOID, AlgParams, Mode, Key, Params))
            {
                if (!(Key is TElWin32CryptoKey))
                {
                    throw new EElWin32CryptoProviderError(88070, "Unsupported key material");
                }
                ProvHandle = IntPtr.Zero;
                AlgInfo = null;
                Algorithm = SBConstants.__Global.GetAlgorithmByOID(AlgOID, false);
                if (SBConstants.__Global.IsSymmetricKeyAlgorithm(Algorithm))
                {
                    KeyBits = Key.Bits;
                }
                else
                {
                    KeyBits = 0;
                }
                for (I = 0; I <= FProviderInfos.Count - 1; I++)
                {
                    AlgInfo = (FProviderInfos[I] as TElWin32ProviderInfo).GetAlgorithmInfo(Algorithm, Mode, 1, (__with1.Options as TElWin32CryptoProviderOptions).FFIPSMode, KeyBits);
                    if (AlgInfo != null)
                    {
                        ProvHandle = (FProviderInfos[I] as TElWin32ProviderInfo).FProvHandle;
                        break;
                    }
                }
                if (ProvHandle == IntPtr.Zero)
                {
                    throw new EElWin32CryptoProviderError(88067, "Unsupported operation");
                }
                (Key as TElWin32CryptoKey).AcquireKeyObject(AlgInfo, Mode, ProvHandle);
                Result = new TElWin32CryptoContext(AlgOID, AlgParams, Mode, Key, TSBWin32CryptoContextOperation.ccoDecrypt, this, Params);
                if (FOptions.StoreKeys)
                {
                    FLock.WaitToWrite();
                    try
                    {
                        FContexts.Add(Result);
                    }
                    finally
                    {
                        FLock.Done();
                    }
                }
            }
            else
            {
                throw new EElWin32CryptoProviderError(88067, "Unsupported operation");
            }
            return Result;
        }

        /// <summary>
        /// Only detached signing is offered. The context is created without a descriptor lookup,
        /// and a non-detached request throws.
        /// </summary>
        public override TElCustomCryptoContext SignInit(int Algorithm, TElCustomCryptoKey Key, bool Detached, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            TElCustomCryptoContext Result;
            if (IsOperationSupported(4, Algorithm, 0, Key, Params))
            {
                if (!Detached)
                {
                    throw new EElWin32CryptoProviderError(88066, "Feature not available");
                }
                Result = new TElWin32CryptoContext(Algorithm, 0, Key, TSBWin32CryptoContextOperation.ccoSignDetached, this, Params);
                if (FOptions.StoreKeys)
                {
                    FLock.WaitToWrite();
                    try
                    {
                        FContexts.Add(Result);
                    }
                    finally
                    {
                        FLock.Done();
                    }
                }
            }
            else
            {
                throw new EElWin32CryptoProviderError(88067, "Unsupported operation");
            }
            return Result;
        }

        /// <summary>
        /// OID variant of SignInit with the same detached-only rule.
        /// </summary>
        public override TElCustomCryptoContext SignInit(byte[] AlgOID, byte[] AlgParams, TElCustomCryptoKey Key, bool Detached, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            TElCustomCryptoContext Result;
            if (IsOperationSupported(4, AlgOID, AlgParams, 0, Key, Params))
            {
                if (!Detached)
                {
                    throw new EElWin32CryptoProviderError(88066, "Feature not available");
                }
                Result = new TElWin32CryptoContext(AlgOID, AlgParams, 0, Key, TSBWin32CryptoContextOperation.ccoSignDetached, this, Params);
                if (FOptions.StoreKeys)
                {
                    FLock.WaitToWrite();
                    try
                    {
                        FContexts.Add(Result);
                    }
                    finally
                    {
                        FLock.Done();
                    }
                }
            }
            else
            {
                throw new EElWin32CryptoProviderError(88067, "Unsupported operation");
            }
            return Result;
        }

        /// <summary>
        /// Starts a verification. A descriptor for operation 6 is looked up, and a CNG descriptor
        /// is accepted even without a CryptoAPI handle. The signature is copied into the context at
        /// once, so the caller's buffer may change afterwards.
        /// </summary>
        public override TElCustomCryptoContext VerifyInit(int Algorithm, TElCustomCryptoKey Key, byte[] SigBuffer, int SigStartIndex, int SigSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            TElWin32CryptoProvider __with1 = this;
            IntPtr ProvHandle;
            TElWin32AlgorithmInfo AlgInfo;
            TElWin32ProviderInfo ProvInfo = null;
            int I;
            TElCustomCryptoContext Result;
            if (IsOperationSupported(6, Algorithm, 0, Key, Params))
            {
                if (!(Key is TElWin32CryptoKey))
                {
                    throw new EElWin32CryptoProviderError(88070, "Unsupported key material");
                }
                ProvHandle = IntPtr.Zero;
                for (I = 0; I <= FProviderInfos.Count - 1; I++)
                {
                    AlgInfo = (FProviderInfos[I] as TElWin32ProviderInfo).GetAlgorithmInfo(Algorithm, 0, 6, (__with1.Options as TElWin32CryptoProviderOptions).FFIPSMode, 0);
                    if (AlgInfo != null)
                    {
                        ProvHandle = (FProviderInfos[I] as TElWin32ProviderInfo).FProvHandle;
                        ProvInfo = FProviderInfos[I] as TElWin32ProviderInfo;
                        break;
                    }
                }
                if ((ProvHandle == IntPtr.Zero) && !ProvInfo.FCNGProviderInfo)
                {
                    throw new EElWin32CryptoProviderError(88067, "Unsupported operation");
                }
                Result = new TElWin32CryptoContext(Algorithm, 0, Key, TSBWin32CryptoContextOperation.ccoVerifyDetached, this, Params);
                (Result as TElWin32CryptoContext).FSignature = SBUtils.__Global.CloneArray(SigBuffer, SigStartIndex, SigSize);
                if (FOptions.StoreKeys)
                {
                    FLock.WaitToWrite();
                    try
                    {
                        FContexts.Add(Result);
                    }
                    finally
                    {
                        FLock.Done();
                    }
                }
            }
            else
            {
                throw new EElWin32CryptoProviderError(88067, "Unsupported operation");
            }
            return Result;
        }

        /// <summary>
        /// The OID is mapped with the true flag and handled as the integer variant.
        /// </summary>
        public override TElCustomCryptoContext VerifyInit(byte[] AlgOID, byte[] AlgParams, TElCustomCryptoKey Key, byte[] SigBuffer, int SigStartIndex, int SigSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            return VerifyInit(SBConstants.__Global.GetAlgorithmByOID(AlgOID, true), Key, SigBuffer, SigStartIndex, SigSize, Params, ProgressFunc, ProgressData);
        }

        /// <summary>
        /// Symmetric contexts encrypt whole blocks at once and keep the remainder in FSpool.
        /// Algorithm 28673, which GetALGIDBlob maps to CALG_RC4_ID, encrypts as it goes. Public-key
        /// contexts only collect input for EncryptFinal. A null or zero-size output buffer is a
        /// size query.
        /// </summary>
        public override void EncryptUpdate(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            TElWin32CryptoContext Ctx;
            uint Len;
            int LastError, SpoolLen, ToProcess;
            System.Runtime.InteropServices.GCHandle hOut;
            if (Context is TElWin32CryptoContext)
            {
                Ctx = Context as TElWin32CryptoContext;
                if (Ctx.FContextType == TSBWin32CryptoContextType.cctSymCrypt)
                {
                    Len = (uint)InSize;
                    // With a null data pointer, CryptEncrypt only reports in Len the output length
                    // for InSize bytes. Nothing is encrypted.
                    SBWinCrypt.__Global.CryptEncrypt(Ctx.FKeyHandle, IntPtr.Zero, 0, 0, IntPtr.Zero, ref Len, 0);
                    if ((OutBuffer == null) || (OutSize == 0))
                    {
                        // The size reported is the larger of the native figure and the input plus
                        // spooled bytes, so the caller's buffer can take a whole block-aligned
                        // output.
                        OutSize = (int)Len;
                        SpoolLen = Ctx.FSpool == null ? 0 : Ctx.FSpool.Length;
                        if (OutSize < InSize + SpoolLen)
                        {
                            OutSize = InSize + SpoolLen;
                        }
                        return;
                    }
                    if (Ctx.FAlgorithm != 28673)
                    {
                        // The output must hold all pending bytes, spooled plus new, even if part
                        // of them stays spooled.
                        SpoolLen = Ctx.FSpool == null ? 0 : Ctx.FSpool.Length;
                        if (OutSize < InSize + SpoolLen)
                        {
                            throw new EElWin32CryptoProviderError(88080, "Buffer too small");
                        }
                        // Less than one block in total: all of it is appended to FSpool and
                        // nothing is output.
                        if (InSize + SpoolLen < Ctx.BlockSize)
                        {
                            SBUtils.__Global.SetLength(ref Ctx.FSpool, InSize + SpoolLen);
                            SBUtils.__Global.SBMove(InBuffer, InStartIndex, Ctx.FSpool, SpoolLen, InSize);
                            OutSize = 0;
                        }
                        else
                        {
                            // Whole blocks are copied into the output, spool bytes first, and the
                            // tail goes back to FSpool. For example, with block size 16, 5 spooled
                            // bytes and 30 new ones, 35 bytes give ToProcess 32: 5 spool bytes
                            // plus 27 input bytes are output, and input bytes 27 to 29 become the
                            // new 3-byte spool.
                            ToProcess = (SpoolLen + InSize) / Ctx.BlockSize * Ctx.BlockSize;
                            if (SpoolLen > 0)
                            {
                                SBUtils.__Global.SBMove(Ctx.FSpool, 0, OutBuffer, OutStartIndex, SpoolLen);
                            }
                            SBUtils.__Global.SBMove(InBuffer, InStartIndex, OutBuffer, OutStartIndex + SpoolLen, ToProcess - SpoolLen);
                            SBUtils.__Global.SetLength(ref Ctx.FSpool, InSize + SpoolLen - ToProcess);
                            SBUtils.__Global.SBMove(InBuffer, InStartIndex + ToProcess - SpoolLen, Ctx.FSpool, 0, Ctx.FSpool == null ? 0 : Ctx.FSpool.Length);
                            Len = (uint)ToProcess;
                            hOut = System.Runtime.InteropServices.GCHandle.Alloc(OutBuffer, System.Runtime.InteropServices.GCHandleType.Pinned);
                            try
                            {
                                // Encrypts in place in the caller's buffer as a non-final call, so
                                // no padding is added until EncryptFinal.
                                if (SBWinCrypt.__Global.CryptEncrypt(Ctx.FKeyHandle, IntPtr.Zero, 0, 0, System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(OutBuffer, OutStartIndex), ref Len, (uint)OutSize) != 0)
                                {
                                    OutSize = (int)Len;
                                }
                                else
                                {
                                    LastError = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                                    throw new EElWin32CryptoProviderError(88265, LastError, "Win32 error: {0}", LastError);
                                }
                            }
                            finally
                            {
                                hOut.Free();
                            }
                        }
                    }
                    else
                    {
                        // Algorithm 28673 has no block alignment. The input is copied and
                        // encrypted in place in full, and no spool is used.
                        SBUtils.__Global.SBMove(InBuffer, InStartIndex, OutBuffer, OutStartIndex, InSize);
                        Len = (uint)InSize;
                        hOut = System.Runtime.InteropServices.GCHandle.Alloc(OutBuffer, System.Runtime.InteropServices.GCHandleType.Pinned);
                        try
                        {
                            if (SBWinCrypt.__Global.CryptEncrypt(Ctx.FKeyHandle, IntPtr.Zero, 0, 0, System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(OutBuffer, OutStartIndex), ref Len, (uint)OutSize) != 0)
                            {
                                OutSize = (int)Len;
                            }
                            else
                            {
                                LastError = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                                throw new EElWin32CryptoProviderError(88265, LastError, "Win32 error: {0}", LastError);
                            }
                        }
                        finally
                        {
                            hOut.Free();
                        }
                    }
                }
                else if (Ctx.FContextType == TSBWin32CryptoContextType.cctPKICrypt)
                {
                    // Public-key input is only collected. A null output buffer asks for a size,
                    // and 1 is reported for it.
                    if (OutBuffer != null)
                    {
                        SpoolLen = Ctx.FSpool == null ? 0 : Ctx.FSpool.Length;
                        SBUtils.__Global.SetLength(ref Ctx.FSpool, SpoolLen + InSize);
                        SBUtils.__Global.SBMove(InBuffer, InStartIndex, Ctx.FSpool, SpoolLen, InSize);
                        OutSize = 0;
                    }
                    else
                    {
                        OutSize = 1;
                    }
                }
            }
            else
            {
                throw new EElWin32CryptoProviderError(88074, "Invalid context");
            }
        }

        /// <summary>
        /// Decrypts whole blocks and keeps partial ciphertext in FOtherSpool. With padding mode 1,
        /// the last decrypted block is held back in FSpool and released on the next call, so
        /// DecryptFinal can strip the padding. Algorithm 28673 decrypts as it goes. Public-key
        /// contexts only collect input for DecryptFinal.
        /// </summary>
        public override void DecryptUpdate(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            int SpoolLen;
            TElWin32CryptoContext Ctx;
            System.Runtime.InteropServices.GCHandle hSpool, hOut;
            uint Len, OtherSpoolLen, ToProcess;
            int LastError;
            int PadOffset = 0;
            int Carried;
            if (!(Context is TElWin32CryptoContext))
            {
                throw new EElWin32CryptoProviderError(88074, "Invalid context");
            }
            Ctx = Context as TElWin32CryptoContext;
            if (Ctx.FContextType == TSBWin32CryptoContextType.cctPKICrypt)
            {
                if (OutBuffer != null)
                {
                    SpoolLen = Ctx.FSpool == null ? 0 : Ctx.FSpool.Length;
                    SBUtils.__Global.SetLength(ref Ctx.FSpool, SpoolLen + InSize);
                    SBUtils.__Global.SBMove(InBuffer, InStartIndex, Ctx.FSpool, SpoolLen, InSize);
                    OutSize = 0;
                }
                else
                {
                    OutSize = 1;
                }
            }
            else if ((Ctx.FKey is TElWin32CryptoKey) && ((Ctx.FKey as TElWin32CryptoKey).FHandle != IntPtr.Zero))
            {
                Len = (uint)InSize;
                // Size query. For block ciphers the answer is the aligned total: with block size
                // 16, 5 pending bytes and 30 new ones give 32.
                if ((OutBuffer == null) || (OutSize == 0))
                {
                    if (Ctx.FAlgorithm != 28673)
                    {
                        OutSize = ((Ctx.FOtherSpool == null ? 0 : Ctx.FOtherSpool.Length) + InSize) / Ctx.BlockSize * Ctx.BlockSize;
                    }
                    else
                    {
                        OutSize = InSize;
                    }
                    return;
                }
                if (Ctx.FAlgorithm != 28673)
                {
                    OtherSpoolLen = (uint)(Ctx.FOtherSpool == null ? 0 : Ctx.FOtherSpool.Length);
                    if (OutSize < (InSize + (int)OtherSpoolLen) / Ctx.BlockSize * Ctx.BlockSize)
                    {
                        throw new EElWin32CryptoProviderError(88080, "Buffer too small");
                    }
                    // Less than one block in total: all of it is appended to FOtherSpool and
                    // nothing is output.
                    if (InSize + (int)OtherSpoolLen < Ctx.BlockSize)
                    {
                        SBUtils.__Global.SetLength(ref Ctx.FOtherSpool, InSize + (int)OtherSpoolLen);
                        SBUtils.__Global.SBMove(InBuffer, InStartIndex, Ctx.FOtherSpool, (int)OtherSpoolLen, InSize);
                        OutSize = 0;
                    }
                    else
                    {
                        ToProcess = (uint)(((int)OtherSpoolLen + InSize) / Ctx.BlockSize * Ctx.BlockSize);
                        // In padding mode 1, the plaintext block held back by the previous call is
                        // written first, then every whole ciphertext block except the last is
                        // decrypted after it. For example, with block size 16, no pending bytes
                        // and 40 new ones, ToProcess is 32, 16 bytes are decrypted and output,
                        // bytes 16 to 31 become the held-back block and 32 to 39 are kept.
                        if (Ctx.Padding == 1)
                        {
                            PadOffset = Ctx.FSpool == null ? 0 : Ctx.FSpool.Length;
                            SBUtils.__Global.SBMove(Ctx.FSpool, 0, OutBuffer, OutStartIndex, PadOffset);
                            SBUtils.__Global.SBMove(Ctx.FOtherSpool, 0, OutBuffer, OutStartIndex + PadOffset, Math.Min((int)OtherSpoolLen, (int)ToProcess - Ctx.BlockSize));
                            SBUtils.__Global.SBMove(InBuffer, InStartIndex, OutBuffer, OutStartIndex + PadOffset + (int)OtherSpoolLen, Math.Max(0, (int)(ToProcess - OtherSpoolLen) - Ctx.BlockSize));
                            Len = (uint)((int)ToProcess - Ctx.BlockSize);
                        }
                        else
                        {
                            PadOffset = 0;
                            SBUtils.__Global.SBMove(Ctx.FOtherSpool, 0, OutBuffer, OutStartIndex + PadOffset, (int)OtherSpoolLen);
                            SBUtils.__Global.SBMove(InBuffer, InStartIndex, OutBuffer, OutStartIndex + PadOffset + (int)OtherSpoolLen, (int)(ToProcess - OtherSpoolLen));
                            Len = ToProcess;
                        }
                        // Decryption starts at the offset after the held-back plaintext, so those
                        // bytes are not decrypted twice.
                        hOut = System.Runtime.InteropServices.GCHandle.Alloc(OutBuffer, System.Runtime.InteropServices.GCHandleType.Pinned);
                        try
                        {
                            if (SBWinCrypt.__Global.CryptDecrypt(Ctx.FKeyHandle, IntPtr.Zero, 0, 0, System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(OutBuffer, OutStartIndex + PadOffset), ref Len) != 0)
                            {
                                OutSize = (int)Len + PadOffset;
                                if (Ctx.Padding == 1)
                                {
                                    // The last whole ciphertext block is rebuilt in FSpool from
                                    // bytes still in FOtherSpool and the new input, then decrypted
                                    // in place. FSpool then holds the plaintext to release or
                                    // unpad later.
                                    SBUtils.__Global.SetLength(ref Ctx.FSpool, Ctx.BlockSize);
                                    // Carried counts the pending bytes not used by the main
                                    // decryption. For example, 8 pending and 8 new bytes at block
                                    // size 16 give ToProcess 16 and Carried 8: the block is the 8
                                    // pending bytes followed by input bytes 0 to 7.
                                    Carried = Math.Max(0, (int)OtherSpoolLen - ((int)ToProcess - Ctx.BlockSize));
                                    if (Carried > 0)
                                    {
                                        SBUtils.__Global.SBMove(Ctx.FOtherSpool, (int)ToProcess - Ctx.BlockSize, Ctx.FSpool, 0, Carried);
                                    }
                                    SBUtils.__Global.SBMove(InBuffer, InStartIndex + (int)ToProcess - (int)OtherSpoolLen - Ctx.BlockSize + Carried, Ctx.FSpool, Carried, Ctx.BlockSize - Carried);
                                    Len = (uint)Ctx.BlockSize;
                                    hSpool = System.Runtime.InteropServices.GCHandle.Alloc(Ctx.FSpool, System.Runtime.InteropServices.GCHandleType.Pinned);
                                    try
                                    {
                                        if (SBWinCrypt.__Global.CryptDecrypt(Ctx.FKeyHandle, IntPtr.Zero, 0, 0, System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(Ctx.FSpool, 0), ref Len) == 0)
                                        {
                                            LastError = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                                            throw new EElWin32CryptoProviderError(88265, LastError, "Win32 error: {0}", LastError);
                                        }
                                    }
                                    finally
                                    {
                                        hSpool.Free();
                                    }
                                }
                                // Input beyond the aligned amount becomes the new FOtherSpool.
                                // When nothing is left over, it is emptied.
                                if (InSize - (int)ToProcess + (int)OtherSpoolLen > 0)
                                {
                                    SBUtils.__Global.SetLength(ref Ctx.FOtherSpool, InSize - (int)ToProcess + (int)OtherSpoolLen);
                                    SBUtils.__Global.SBMove(InBuffer, InStartIndex + (int)ToProcess - (int)OtherSpoolLen, Ctx.FOtherSpool, 0, InSize - (int)ToProcess + (int)OtherSpoolLen);
                                }
                                else
                                {
                                    SBUtils.__Global.SetLength(ref Ctx.FOtherSpool, 0);
                                }
                            }
                            else
                            {
                                LastError = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                                throw new EElWin32CryptoProviderError(88265, LastError, "Win32 error: {0}", LastError);
                            }
                        }
                        finally
                        {
                            hOut.Free();
                        }
                    }
                }
                else
                {
                    // Algorithm 28673: the input is copied and decrypted in place in full, and
                    // OutSize equals InSize.
                    SBUtils.__Global.SBMove(InBuffer, InStartIndex, OutBuffer, OutStartIndex, InSize);
                    Len = (uint)InSize;
                    hOut = System.Runtime.InteropServices.GCHandle.Alloc(OutBuffer, System.Runtime.InteropServices.GCHandleType.Pinned);
                    try
                    {
                        if (SBWinCrypt.__Global.CryptDecrypt(Ctx.FKeyHandle, IntPtr.Zero, 0, 0, System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(OutBuffer, OutStartIndex), ref Len) != 0)
                        {
                            OutSize = InSize;
                        }
                        else
                        {
                            LastError = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                            throw new EElWin32CryptoProviderError(88265, LastError, "Win32 error: {0}", LastError);
                        }
                    }
                    finally
                    {
                        hOut.Free();
                    }
                }
            }
            else
            {
                // A non-public-key context whose key has no CryptoAPI handle cannot be decrypted
                // here.
                throw new EElWin32CryptoProviderError(88067, "Unsupported operation");
            }
        }

        /// <summary>
        /// Only public-key contexts take part. Raw-hash input is appended to FSpool, and other
        /// input is fed to the attached hash context. A null output buffer reports 1 as a size
        /// query, and other context types are ignored.
        /// </summary>
        public override void SignUpdate(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            int SpoolLen;
            TElWin32CryptoContext Ctx;
            if (!(Context is TElWin32CryptoContext))
            {
                throw new EElWin32CryptoProviderError(88074, "Invalid context");
            }
            if ((Context as TElWin32CryptoContext).FContextType == TSBWin32CryptoContextType.cctPKICrypt)
            {
                if (OutBuffer != null)
                {
                    Ctx = Context as TElWin32CryptoContext;
                    if (Ctx.FInputIsHash)
                    {
                        SpoolLen = Ctx.FSpool == null ? 0 : Ctx.FSpool.Length;
                        SBUtils.__Global.SetLength(ref Ctx.FSpool, SpoolLen + InSize);
                        SBUtils.__Global.SBMove(InBuffer, InStartIndex, Ctx.FSpool, SpoolLen, InSize);
                        OutSize = 0;
                    }
                    else
                    {
                        Ctx.FHashContext.CryptoProvider.HashUpdate(Ctx.FHashContext, InBuffer, InStartIndex, InSize, Params, null, null);
                        OutSize = 0;
                    }
                }
                else
                {
                    OutSize = 1;
                }
            }
        }

        /// <summary>
        /// Same collection rules as SignUpdate, applied to verification.
        /// </summary>
        public override void VerifyUpdate(TElCustomCryptoContext Context, byte[] InBuffer, int InStartIndex, int InSize, ref byte[] OutBuffer, int OutStartIndex, ref int OutSize, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            int SpoolLen;
            TElWin32CryptoContext Ctx;
            if (!(Context is TElWin32CryptoContext))
            {
                throw new EElWin32CryptoProviderError(88074, "Invalid context");
            }
            if ((Context as TElWin32CryptoContext).FContextType == TSBWin32CryptoContextType.cctPKICrypt)
            {
                if (OutBuffer != null)
                {
                    Ctx = Context as TElWin32CryptoContext;
                    if (Ctx.FInputIsHash)
                    {
                        SpoolLen = Ctx.FSpool == null ? 0 : Ctx.FSpool.Length;
                        SBUtils.__Global.SetLength(ref Ctx.FSpool, SpoolLen + InSize);
                        SBUtils.__Global.SBMove(InBuffer, InStartIndex, Ctx.FSpool, SpoolLen, InSize);
                        OutSize = 0;
                    }
                    else
                    {
                        Ctx.FHashContext.CryptoProvider.HashUpdate(Ctx.FHashContext, InBuffer, InStartIndex, InSize, Params, null, null);
                        OutSize = 0;
                    }
                }
                else
                {
                    OutSize = 1;
                }
            }
        }

        /// <summary>
        /// Ends an encryption. Symmetric contexts encrypt the spooled remainder with the final
        /// flag, which adds the native padding. Public-key contexts encrypt the whole spool with
        /// the public key and return it big-endian. A null or zero-size buffer is a size query.
        /// </summary>
        public override void EncryptFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            TElWin32CryptoContext Ctx;
            uint SpoolLen = 0;
            uint Len;
            int LastError, I, HalfSize;
            System.Runtime.InteropServices.GCHandle hBuf;
            byte B;
            IntPtr KeyHandle;
            IntPtr Prov = IntPtr.Zero;
            bool OwnKey;
            uint InKeySpec, OutKeySpec;
            if (Context is TElWin32CryptoContext)
            {
                Ctx = Context as TElWin32CryptoContext;
                if (Ctx.FContextType == TSBWin32CryptoContextType.cctSymCrypt)
                {
                    if (Ctx.FAlgorithm != 28673)
                    {
                        SpoolLen = (uint)(Ctx.FSpool == null ? 0 : Ctx.FSpool.Length);
                        Len = SpoolLen;
                        // The final call with a null pointer reports in Len the padded output
                        // length for the spooled bytes. Nothing is encrypted.
                        SBWinCrypt.__Global.CryptEncrypt(Ctx.FKeyHandle, IntPtr.Zero, 1, 0, IntPtr.Zero, ref Len, 0);
                    }
                    else
                    {
                        Len = 0;
                    }
                    // A reported length of 0 is given as 1 so that the caller still allocates a
                    // buffer.
                    if ((Buffer == null) || (Size == 0))
                    {
                        if (Len != 0)
                        {
                            Size = (int)Len;
                        }
                        else
                        {
                            Size = 1;
                        }
                        return;
                    }
                    if (Ctx.FAlgorithm != 28673)
                    {
                        if (SpoolLen > 0)
                        {
                            SBUtils.__Global.SBMove(Ctx.FSpool, 0, Buffer, StartIndex, (int)SpoolLen);
                        }
                        hBuf = System.Runtime.InteropServices.GCHandle.Alloc(Buffer, System.Runtime.InteropServices.GCHandleType.Pinned);
                        try
                        {
                            if (SBWinCrypt.__Global.CryptEncrypt(Ctx.FKeyHandle, IntPtr.Zero, 1, 0, System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(Buffer, StartIndex), ref SpoolLen, (uint)Size) != 0)
                            {
                                Size = (int)SpoolLen;
                                SBUtils.__Global.SetLength(ref Ctx.FSpool, 0);
                            }
                            else
                            {
                                LastError = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                                throw new EElWin32CryptoProviderError(88265, LastError, "Win32 error: {0}", LastError);
                            }
                        }
                        finally
                        {
                            hBuf.Free();
                        }
                    }
                    else
                    {
                        // Algorithm 28673 has nothing held back, so the final call produces no
                        // output.
                        Size = 0;
                    }
                }
                else if (Ctx.FContextType == TSBWin32CryptoContextType.cctPKICrypt)
                {
                    SpoolLen = (uint)(Ctx.FSpool == null ? 0 : Ctx.FSpool.Length);
                    Len = SpoolLen;
                    // A key without its own handle is fetched from the certificate's public
                    // context, trying the recorded key spec and then the other one. OwnKey marks
                    // it to be destroyed and the context released at the end.
                    KeyHandle = (Ctx.FKey as TElWin32CryptoKey).FHandle;
                    if (KeyHandle == IntPtr.Zero)
                    {
                        (Ctx.FKey as TElWin32CryptoKey).AcquireCertificateContextPub(ref Prov);
                        if (Prov != IntPtr.Zero)
                        {
                            InKeySpec = (Ctx.FKey as TElWin32CryptoKey).FLastPubKeySpec;
                            if (InKeySpec == 2)
                            {
                                OutKeySpec = 1;
                            }
                            else
                            {
                                OutKeySpec = 2;
                            }
                            if (SBWinCrypt.__Global.CryptGetUserKey(Prov, InKeySpec, ref KeyHandle) == 0 &&
                                SBWinCrypt.__Global.CryptGetUserKey(Prov, OutKeySpec, ref KeyHandle) == 0)
                            {
                                KeyHandle = IntPtr.Zero;
                            }
                        }
                        OwnKey = true;
                    }
                    else
                    {
                        OwnKey = false;
                    }
                    try
                    {
                        // Asks for the output length of the spool, including padding. Size is
                        // passed as the buffer capacity.
                        SBWinCrypt.__Global.CryptEncrypt(KeyHandle, IntPtr.Zero, 1, 0, IntPtr.Zero, ref Len, (uint)Size);
                        if ((Buffer == null) || (Size == 0))
                        {
                            if (Len != 0)
                            {
                                Size = (int)Len;
                            }
                            else
                            {
                                Size = 1;
                            }
                            return;
                        }
                        if (SpoolLen > 0)
                        {
                            SBUtils.__Global.SBMove(Ctx.FSpool, 0, Buffer, StartIndex, (int)SpoolLen);
                        }
                        hBuf = System.Runtime.InteropServices.GCHandle.Alloc(Buffer, System.Runtime.InteropServices.GCHandleType.Pinned);
                        try
                        {
                            if (SBWinCrypt.__Global.CryptEncrypt(KeyHandle, IntPtr.Zero, 1, 0, System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(Buffer, StartIndex), ref SpoolLen, (uint)Size) != 0)
                            {
                                Size = (int)SpoolLen;
                                SBUtils.__Global.SetLength(ref Ctx.FSpool, 0);
                                HalfSize = (Size >> 1) - 1;
                                for (I = 0; I <= HalfSize; I++)
                                {
                                    B = Buffer[StartIndex + I];
                                    Buffer[StartIndex + I] = Buffer[StartIndex + Size - I - 1];
                                    Buffer[StartIndex + Size - I - 1] = B;
                                }
                            }
                            else
                            {
                                LastError = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                                throw new EElWin32CryptoProviderError(88265, LastError, "Win32 error: {0}", LastError);
                            }
                        }
                        finally
                        {
                            hBuf.Free();
                        }
                    }
                    finally
                    {
                        // Only handles created in this call are freed. A key's own FHandle is left
                        // alone.
                        if (OwnKey)
                        {
                            if (KeyHandle != IntPtr.Zero)
                            {
                                SBWinCrypt.__Global.CryptDestroyKey(KeyHandle);
                            }
                            if (Prov != IntPtr.Zero)
                            {
                                SBWinCrypt.__Global.CryptReleaseContext(Prov, 0);
                                if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlNone) {
                                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, 
                                        @"Base", @"SBCryptoProvWin32", @"TElWin32CryptoKey", @"EncryptFinal", 
                                        @"Releasing context (15)");
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                throw new EElWin32CryptoProviderError(88074, "Invalid context");
            }
        }

        /// <summary>
        /// For public-key contexts, the spooled ciphertext is decrypted in one go through
        /// DecryptPKI. The first call only measures, and a null Buffer returns that size. For
        /// symmetric contexts, the held-back block is unpadded. Throws when the buffer is too
        /// small, decryption fails or the padding is invalid.
        /// </summary>
        public override void DecryptFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            TElWin32CryptoContext Ctx;
            int NeededSize, PadLen, SpoolLen, I;
            byte[] TmpBuf = null;
            if (!(Context is TElWin32CryptoContext))
            {
                throw new EElWin32CryptoProviderError(88074, "Invalid context");
            }
            Ctx = Context as TElWin32CryptoContext;
            if (Ctx.FContextType == TSBWin32CryptoContextType.cctPKICrypt)
            {
                NeededSize = 0;
                // With NeededSize 0 and a null output, DecryptPKI returns false and sets
                // NeededSize to the key length in bytes, or calls DecryptPKIOAEP for the OAEP
                // size. Nothing is decrypted by this call.
                DecryptPKI(Ctx, Ctx.FSpool, 0, Ctx.FSpool == null ? 0 : Ctx.FSpool.Length, ref TmpBuf, 0, ref NeededSize);
                if (Buffer == null)
                {
                    Size = NeededSize;
                    if (Size == 0)
                    {
                        Size = 1;
                    }
                }
                else
                {
                    if (Size < NeededSize)
                    {
                        throw new EElWin32CryptoProviderError(88080, "Buffer too small");
                    }
                    if (!DecryptPKI(Ctx, Ctx.FSpool, 0, Ctx.FSpool == null ? 0 : Ctx.FSpool.Length, ref Buffer, StartIndex, ref Size))
                    {
                        throw new EElWin32CryptoProviderError(88112, "Decryption failed");
                    }
                }
            }
            else if ((Ctx.FKey is TElWin32CryptoKey) && ((Ctx.FKey as TElWin32CryptoKey).FHandle != IntPtr.Zero))
            {
                // Size 0 asks for the held-back block length. The padded length is reported, so it
                // can be larger than the final output.
                if (Size == 0)
                {
                    Size = Ctx.FSpool == null ? 0 : Ctx.FSpool.Length;
                }
                else
                {
                    SpoolLen = Ctx.FSpool == null ? 0 : Ctx.FSpool.Length;
                    if (SpoolLen > 0)
                    {
                        // The last byte gives the padding length, and each of that many trailing
                        // bytes must equal it. For example, a 16-byte block ending in 04 04 04 04
                        // gives Size 12.
                        PadLen = Ctx.FSpool[SpoolLen - 1];
                        if (PadLen > SpoolLen)
                        {
                            throw new EElWin32CryptoProviderError(88078, "Invalid symmetric cipher padding");
                        }
                        for (I = 0; I <= PadLen - 1; I++)
                        {
                            if (Ctx.FSpool[SpoolLen - I - 1] != PadLen)
                            {
                                throw new EElWin32CryptoProviderError(88078, "Invalid symmetric cipher padding");
                            }
                        }
                        Size = SpoolLen - PadLen;
                        SBUtils.__Global.SBMove(Ctx.FSpool, 0, Buffer, StartIndex, Size);
                    }
                    else
                    {
                        Size = 0;
                    }
                }
            }
            else
            {
                // Contexts with no CryptoAPI key handle produce no final output.
                Size = 0;
            }
        }

        /// <summary>
        /// Builds the data to sign once: the spooled raw hash, or the result of the attached hash
        /// context, which is released afterwards. FSignSource keeps it, so a size query followed by
        /// the real call signs the same data. Estimates the signature size and then calls SignPKI.
        /// A null Buffer returns only the size, as 1 when it would be 0.
        /// </summary>
        public override void SignFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            TElWin32CryptoContext Ctx;
            int SigSize;
            byte[] HashResult;
            byte[] TmpBuf = null;
            if (!(Context is TElWin32CryptoContext))
            {
                throw new EElWin32CryptoProviderError(88074, "Invalid context");
            }
            if ((Context as TElWin32CryptoContext).FContextType == TSBWin32CryptoContextType.cctPKICrypt)
            {
                Ctx = Context as TElWin32CryptoContext;
                if ((Ctx.FSignSource == null ? 0 : Ctx.FSignSource.Length) == 0)
                {
                    if (Ctx.FInputIsHash)
                    {
                        Ctx.FSignSource = SBUtils.__Global.CloneArray(Ctx.FSpool);
                    }
                    else
                    {
                        if (Ctx.FHashContext != null)
                        {
                            HashResult = Ctx.FHashContext.CryptoProvider.HashFinal(Ctx.FHashContext, null, null, null);
                            if (Ctx.FHashContext.CryptoProvider != null)
                            {
                                Ctx.FHashContext.CryptoProvider.ReleaseCryptoContext(ref Ctx.FHashContext);
                            }
                        }
                        else
                        {
                            HashResult = SBUtils.__Global.EmptyArray();
                        }
                        Ctx.FSignSource = SBUtils.__Global.CloneArray(HashResult);
                    }
                }
                // With native sizing, SignPKI is run once with an empty buffer only to learn the
                // size. Otherwise the fixed bound applies, plus 16 bytes for algorithm 29698, as
                // in TrySignHash.
                if (FNativeSizeCalculation)
                {
                    SigSize = 0;
                    SignPKI(Ctx, Ctx.FSignSource, 0, Ctx.FSignSource == null ? 0 : Ctx.FSignSource.Length, ref TmpBuf, 0, ref SigSize);
                }
                else
                {
                    SigSize = __Global.SB_MAX_OPRESULT_SIZE;
                    if (Context.Algorithm == 29698)
                    {
                        SigSize += 16;
                    }
                }
                if (Buffer == null)
                {
                    Size = SigSize;
                    if (Size == 0)
                    {
                        Size = 1;
                    }
                }
                else
                {
                    // The buffer must meet the estimate, even if the real signature would be
                    // shorter.
                    if (Size < SigSize)
                    {
                        throw new EElWin32CryptoProviderError(88080, "Buffer too small");
                    }
                    // A failure reports the code and text left in FLastSigningErrorCode and
                    // FLastSigningError.
                    if (!SignPKI(Ctx, Ctx.FSignSource, 0, Ctx.FSignSource == null ? 0 : Ctx.FSignSource.Length, ref Buffer, StartIndex, ref Size))
                    {
                        throw new EElWin32CryptoProviderError(88113, (int)FLastSigningErrorCode, "Signing failed: {0}", FLastSigningError);
                    }
                }
            }
        }

        /// <summary>
        /// Verifies once per context and caches the outcome, so later calls return the stored
        /// result without native work. The data checked is built as in SignFinal. Non-public-key
        /// contexts return 3.
        /// </summary>
        public override int VerifyFinal(TElCustomCryptoContext Context, ref byte[] Buffer, int StartIndex, ref int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            TElWin32CryptoContext Ctx;
            byte[] HashResult;
            int Result;
            if (!(Context is TElWin32CryptoContext))
            {
                throw new EElWin32CryptoProviderError(88074, "Invalid context");
            }
            if ((Context as TElWin32CryptoContext).FContextType == TSBWin32CryptoContextType.cctPKICrypt)
            {
                Ctx = Context as TElWin32CryptoContext;
                if (Ctx.FOperationDone)
                {
                    Result = Ctx.FOperationResult;
                }
                else
                {
                    if ((Ctx.FSignSource == null ? 0 : Ctx.FSignSource.Length) == 0)
                    {
                        if (Ctx.FInputIsHash)
                        {
                            Ctx.FSignSource = SBUtils.__Global.CloneArray(Ctx.FSpool);
                        }
                        else
                        {
                            if (Ctx.FHashContext != null)
                            {
                                HashResult = SBUtils.__Global.CloneArray(Ctx.FHashContext.CryptoProvider.HashFinal(Ctx.FHashContext, null, null, null));
                                if (Ctx.FHashContext.CryptoProvider != null)
                                {
                                    Ctx.FHashContext.CryptoProvider.ReleaseCryptoContext(ref Ctx.FHashContext);
                                }
                            }
                            else
                            {
                                HashResult = SBUtils.__Global.EmptyArray();
                            }
                            Ctx.FSignSource = SBUtils.__Global.CloneArray(HashResult);
                        }
                    }
                    // Buffer, StartIndex and Size are not used. The signature comes from the copy
                    // VerifyInit stored in FSignature.
                    Result = VerifyPKI(Ctx, Ctx.FSignSource, Ctx.FSignature);
                    Ctx.FOperationResult = Result;
                    Ctx.FOperationDone = true;
                }
            }
            else
            {
                Result = 3;
            }
            return Result;
        }

        /// <summary>
        /// Creates a hash or HMAC context on the first descriptor that supports the algorithm for
        /// operation 7. The native objects are created and the context is registered under the
        /// lock. Algorithm 28939 gets two native hashes that run side by side. MAC algorithms
        /// import the key bytes and build an HMAC on them.
        /// </summary>
        public override TElCustomCryptoContext HashInit(int Algorithm, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            TElWin32CryptoProvider __with1 = this;
            int I;
            IntPtr ProvHandle;
            TElWin32AlgorithmInfo AlgInfo;
            IntPtr HashHandle, KeyHandle;
            byte[] KeyBlob;
            int KeyLen, LastError;
            SBWinCrypt.HMAC_INFO HMACInfo;
            System.Runtime.InteropServices.GCHandle hBlob;
            uint RetVal;
            TElCustomCryptoContext Result;

            HashHandle = IntPtr.Zero;
            KeyHandle = IntPtr.Zero;
            KeyBlob = null;
            if (IsOperationSupported(7, Algorithm, 0, Key, Params))
            {
                ProvHandle = IntPtr.Zero;
                AlgInfo = null;
                for (I = 0; I <= FProviderInfos.Count - 1; I++)
                {
                    AlgInfo = (FProviderInfos[I] as TElWin32ProviderInfo).GetAlgorithmInfo(Algorithm, 0, 7, (__with1.Options as TElWin32CryptoProviderOptions).FFIPSMode, 0);
                    if (AlgInfo != null)
                    {
                        ProvHandle = (FProviderInfos[I] as TElWin32ProviderInfo).FProvHandle;
                        break;
                    }
                }
                if (ProvHandle == IntPtr.Zero)
                {
                    throw new EElWin32CryptoProviderError(88067, "Unsupported operation");
                }
                Result = new TElWin32CryptoContext(Algorithm, 0, Key, TSBWin32CryptoContextOperation.ccoHash, this, Params);
                // The lock covers both the list registration and the native setup, so
                // ClearContexts cannot run between them.
                FLock.WaitToWrite();
                try
                {
                    if (FOptions.StoreKeys)
                    {
                        FContexts.Add(Result);
                    }
                    if (!SBConstants.__Global.IsMACAlgorithm(Algorithm))
                    {
                        // For ordinary hashes, a failed CryptCreateHash leaves the context's
                        // handles at zero, and no error is raised here.
                        if (AlgInfo.FAlgorithm != 28939)
                        {
                            HashHandle = IntPtr.Zero;
                            if (SBWinCrypt.__Global.CryptCreateHash(ProvHandle, (uint)AlgInfo.FWin32Algorithm, IntPtr.Zero, 0, ref HashHandle) != 0)
                            {
                                (Result as TElWin32CryptoContext).FProvHandle = ProvHandle;
                                (Result as TElWin32CryptoContext).FHashHandle = HashHandle;
                            }
                        }
                        else
                        {
                            // Two hashes with native IDs 32771 and 32772 are opened. The second
                            // goes into FExtraHashHandle, and HashUpdate feeds both.
                            HashHandle = IntPtr.Zero;
                            if (SBWinCrypt.__Global.CryptCreateHash(ProvHandle, 32771, IntPtr.Zero, 0, ref HashHandle) != 0)
                            {
                                (Result as TElWin32CryptoContext).FProvHandle = ProvHandle;
                                (Result as TElWin32CryptoContext).FHashHandle = HashHandle;
                            }
                            HashHandle = IntPtr.Zero;
                            if (SBWinCrypt.__Global.CryptCreateHash(ProvHandle, 32772, IntPtr.Zero, 0, ref HashHandle) != 0)
                            {
                                (Result as TElWin32CryptoContext).FExtraHashHandle = HashHandle;
                            }
                        }
                    }
                    else
                    {
                        // Builds a 12-byte header followed by the key bytes. Bytes 8 to 11 hold
                        // the key length little-endian, for example 300 bytes giving 2C 01 00 00.
                        KeyLen = Key.Value == null ? 0 : Key.Value.Length;
                        SBUtils.__Global.SetLength(ref KeyBlob, 12 + KeyLen);
                        KeyBlob[0] = 8;
                        KeyBlob[1] = 2;
                        KeyBlob[2] = 0;
                        KeyBlob[3] = 0;
                        KeyBlob[4] = 2;
                        KeyBlob[5] = 102;
                        KeyBlob[6] = 0;
                        KeyBlob[7] = 0;
                        KeyBlob[8] = (byte)(KeyLen & 255);
                        KeyBlob[9] = (byte)((KeyLen >> 8) & 255);
                        KeyBlob[10] = (byte)((KeyLen >> 16) & 255);
                        KeyBlob[11] = (byte)((KeyLen >> 24) & 255);
                        SBUtils.__Global.SBMove(Key.Value, 0, KeyBlob, 12, KeyLen);
                        hBlob = System.Runtime.InteropServices.GCHandle.Alloc(KeyBlob, System.Runtime.InteropServices.GCHandleType.Pinned);
                        try
                        {
                            // Imports the key blob with flag value 256 passed as is. Failure
                            // throws with the native error.
                            RetVal = SBWinCrypt.__Global.CryptImportKey(ProvHandle,
                                System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(KeyBlob, 0),
                                (uint)(KeyBlob == null ? 0 : KeyBlob.Length), IntPtr.Zero, 256, ref KeyHandle);
                        }
                        finally
                        {
                            hBlob.Free();
                        }
                        if (RetVal != 0)
                        {
                            // Creates a keyed hash of native type 32777, then sets param 5 with an
                            // HMAC_INFO naming the descriptor's native hash. Both inner and outer
                            // strings are left empty.
                            if (SBWinCrypt.__Global.CryptCreateHash(ProvHandle, 32777, KeyHandle, 0, ref HashHandle) != 0)
                            {
                                HMACInfo = default(SBWinCrypt.HMAC_INFO);
                                HMACInfo.HashAlgid = (uint)AlgInfo.FWin32Algorithm;
                                HMACInfo.cbInnerString = 0;
                                HMACInfo.cbOuterString = 0;
                                HMACInfo.pbInnerString = IntPtr.Zero;
                                HMACInfo.pbOuterString = IntPtr.Zero;
                                hBlob = System.Runtime.InteropServices.GCHandle.Alloc(HMACInfo, System.Runtime.InteropServices.GCHandleType.Pinned);
                                try
                                {
                                    SBWinCrypt.__Global.CryptSetHashParam(HashHandle, 5, hBlob.AddrOfPinnedObject(), 0);
                                }
                                finally
                                {
                                    hBlob.Free();
                                }
                                (Result as TElWin32CryptoContext).FProvHandle = ProvHandle;
                                (Result as TElWin32CryptoContext).FHashHandle = HashHandle;
                                (Result as TElWin32CryptoContext).FKeyHandle = KeyHandle;
                            }
                            else
                            {
                                LastError = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                                throw new EElWin32CryptoProviderError(88265, LastError, "Win32 error: {0}", LastError);
                            }
                        }
                        else
                        {
                            LastError = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                            throw new EElWin32CryptoProviderError(88265, LastError, "Win32 error: {0}", LastError);
                        }
                    }
                }
                finally
                {
                    FLock.Done();
                }
            }
            else
            {
                throw new EElWin32CryptoProviderError(88067, "Unsupported operation");
            }
            return Result;
        }

        /// <summary>
        /// Only hash OIDs are accepted. An OID mapped to 32767 throws before any context is made.
        /// </summary>
        public override TElCustomCryptoContext HashInit(byte[] AlgOID, byte[] AlgParams, TElCustomCryptoKey Key, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            int Algorithm = SBConstants.__Global.GetHashAlgorithmByOID(AlgOID);
            if (Algorithm == 32767)
            {
                throw new EElWin32CryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID));
            }
            return HashInit(Algorithm, Key, Params, ProgressFunc, ProgressData);
        }

        /// <summary>
        /// Feeds the data to the native hash and, when present, to the extra hash opened for
        /// algorithm 28939. The buffer is pinned separately for each call. Any native failure
        /// throws with the Win32 error.
        /// </summary>
        public override void HashUpdate(TElCustomCryptoContext Context, byte[] Buffer, int StartIndex, int Size, TElCPParameters Params = null, TSBProgressFunc ProgressFunc = null, object ProgressData = null)
        {
            TElWin32CryptoContext Ctx;
            int LastError;
            System.Runtime.InteropServices.GCHandle hBuf;
            uint RetVal;
            if (!(Context is TElWin32CryptoContext))
            {
                throw new EElWin32CryptoProviderError(88074, "Invalid context");
            }
            Ctx = Context as TElWin32CryptoContext;
            hBuf = System.Runtime.InteropServices.GCHandle.Alloc(Buffer, System.Runtime.InteropServices.GCHandleType.Pinned);
            try
            {
                RetVal = SBWinCrypt.__Global.CryptHashData(Ctx.FHashHandle, System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(Buffer, StartIndex), (uint)Size, 0);
            }
            finally
            {
                hBuf.Free();
            }
            if (RetVal == 0)
            {
                LastError = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                throw new EElWin32CryptoProviderError(88265, LastError, "Win32 error: {0}", LastError);
            }
            if (Ctx.FExtraHashHandle != IntPtr.Zero)
            {
                hBuf = System.Runtime.InteropServices.GCHandle.Alloc(Buffer, System.Runtime.InteropServices.GCHandleType.Pinned);
                try
                {
                    RetVal = SBWinCrypt.__Global.CryptHashData(Ctx.FExtraHashHandle, System.Runtime.InteropServices.Marshal.UnsafeAddrOfPinnedArrayElement(Buffer, StartIndex), (uint)Size, 0);
                }
                finally
                {
                    hBuf.Free();
                }
                if (RetVal == 0)
                {
                    LastError = System.Runtime.InteropServices.Marshal.GetLastWin32Error();
                    throw new EElWin32CryptoProviderError(88265, LastError, "Win32 error: {0}", LastError);
                }
            }
        }

        /// <summary>
        /// Accepts only contexts of this class that this provider created, and throws otherwise.
        /// The context is dropped from tracking under the lock, then disposed and freed, and the
        /// caller's variable receives what FreeAndNil writes back.
        /// </summary>
        public override void ReleaseCryptoContext(ref TElCustomCryptoContext Context)
        {
            int Index;
            if (!(Context is TElWin32CryptoContext) || !ReferenceEquals(Context.CryptoProvider, this))
            {
                throw new EElWin32CryptoProviderError(88074, "Invalid context");
            }
            FLock.WaitToWrite();
            try
            {
                Index = FContexts.IndexOf(Context);
                if (Index >= 0)
                {
                    FContexts.RemoveAt(Index);
                }
            }
            finally
            {
                FLock.Done();
            }
            (Context as TElWin32CryptoContext).SecurityCriticalDispose();
            object __temp_object = Context;
            SBUtils.__Global.FreeAndNil(ref __temp_object);
            Context = (TElCustomCryptoContext) __temp_object;
        }

        public override TElCustomCryptoObject CreateObject(TElCPParameters Params = null)
        {
            // Generic crypto objects are not supported. Creating and cloning return null, and
            // release and delete do nothing.
            return null;
        }

        public override TElCustomCryptoObject CloneObject(TElCustomCryptoObject Obj)
        {
            return null;
        }

        public override void ReleaseObject(ref TElCustomCryptoObject Obj)
        {
        }

        public override void DeleteObject(ref TElCustomCryptoObject Obj)
        {
        }

        public override TElCustomCryptoKeyContainer CreateKeyContainer(bool Persistent, string ID, TSBKeyContainerAccessMode AccessMode, TElCPParameters Params = null)
        {
            // Key containers cannot be created, released or deleted here, so those calls throw.
            // Opening returns null, and listing reports 0.
            throw new EElWin32CryptoProviderError(88066, "Feature not available");
        }

        public override TElCustomCryptoKeyContainer OpenKeyContainer(string ID, TSBKeyContainerAccessMode AccessMode, bool ReadOnly, TElCPParameters Params = null)
        {
            return null;
        }

        public override void ReleaseKeyContainer(ref TElCustomCryptoKeyContainer KeyContainer)
        {
            throw new EElWin32CryptoProviderError(88066, "Feature not available");
        }

        public override void DeleteKeyContainer(ref TElCustomCryptoKeyContainer KeyContainer)
        {
            throw new EElWin32CryptoProviderError(88066, "Feature not available");
        }

        public override int ListKeyContainers(SBStringList.TElStringList IDList, TElCPParameters Params = null)
        {
            return 0;
        }

        public override int ListKeyContainers(SBStringList.TElStringList IDList, int StartIndex, int MaxCount, TElCPParameters Params = null)
        {
            return 0;
        }

        public override void RandomInit(byte[] BaseData, int BaseStartIndex, int BaseDataSize, TElCPParameters Params = null)
        {
            // Random number generation is not offered, so every random method throws.
            throw new EElWin32CryptoProviderError(88067, "Unsupported operation");
        }

        public override void RandomSeed(byte[] Data, int DataStartIndex, int DataSize)
        {
            throw new EElWin32CryptoProviderError(88067, "Unsupported operation");
        }

        public override void RandomGenerate(ref byte[] Buffer, int StartIndex, int Size)
        {
            throw new EElWin32CryptoProviderError(88067, "Unsupported operation");
        }

        public override int RandomGenerate(int MaxValue)
        {
            throw new EElWin32CryptoProviderError(88067, "Unsupported operation");
        }

        public override byte[] GetProviderProp(byte[] PropID, byte[] Default = null)
        {
            // The window handle is answered from FWindowHandle. Other property IDs go to the base
            // class.
            if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_PROVPROP_WINDOW_HANDLE))
            {
                return SBCryptoProvUtils.__Global.GetBufferFromInteger((int)FWindowHandle);
            }
            return base.GetProviderProp(PropID, Default);
        }

        public override void SetProviderProp(byte[] PropID, byte[] Value)
        {
            // Writes to the window-handle property are dropped. Every other property is passed to
            // the base class.
            if (!SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_PROVPROP_WINDOW_HANDLE))
            {
                base.SetProviderProp(PropID, Value);
            }
        }

        /// <summary>
        /// Exposes FTryEnhancedCryptoProvider, which controls the enhanced-provider retry in
        /// DecryptPKI.
        /// </summary>
        public bool TryEnhancedCryptoProvider
        {
            get
            {
                return FTryEnhancedCryptoProvider;
            }
            set
            {
                FTryEnhancedCryptoProvider = value;
            }
        }

        /// <summary>
        /// Exposes FNativeSizeCalculation, which chooses between native and fixed signature sizing
        /// in TrySignHash and SignFinal.
        /// </summary>
        public bool NativeSizeCalculation
        {
            get
            {
                return FNativeSizeCalculation;
            }
            set
            {
                FNativeSizeCalculation = value;
            }
        }

        /// <summary>
        /// Returns the class's singleton metaclass, which registration and instance creation use.
        /// </summary>
        public override TElCustomCryptoProvider.MetaClass GetMetaClass()
        {
            return TElWin32CryptoProvider.MetaClass.Instance;
        }

        public TElWin32CryptoProvider()
        {
        }

        public TElWin32CryptoProvider(TElCustomCryptoProviderOptions Options) : base(Options)
        {
        }

        /// <summary>
        /// Registration goes through the metaclass passed in, which receives this class's metaclass
        /// instance as the new default.
        /// </summary>
        public static void InternalSetAsDefault(TElCustomCryptoProvider.MetaClass ProviderClass)
        {
            ProviderClass.DoSetAsDefault(TElWin32CryptoProvider.MetaClass.Instance);
        }

        /// <summary>
        /// Fills Pars for DecryptPKIOAEP: prefix flags, the hash algorithm as an OID, the hash
        /// function OID and the OAEP scheme, all taken from the context. Pars must already exist.
        /// </summary>
        private static void Prepare_TElCPParameters_DecryptPKIOAEP(ref wrapper_SB_DECRYPTPKI_OAEP_IMPL Impl)
        {
            Impl.Pars.Add((byte[])SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX, SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
            Impl.Pars.Add((byte[])SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM, SBConstants.__Global.GetOIDByAlgorithm(Impl.WinCtx.FHashAlgorithm), 0);
            Impl.Pars.Add((byte[])SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX, SBCryptoProvUtils.__Global.GetBufferFromBool(Impl.WinCtx.FInputIsHash), 0);
            Impl.Pars.Add((byte[])SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID, Impl.WinCtx.FHashFuncOID, 0);
            Impl.Pars.Add((byte[])SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME, (byte[])__Global.SB_ALGSCHEME_OAEP, 0);
        }

        /// <summary>
        /// Fills Pars for SignPKIPSS: prefix flag, hash algorithm OID, input-is-hash true, hash
        /// function OID and the PSS scheme.
        /// </summary>
        private static void Prepare_TElCPParameters_SignPKIPSS(ref wrapper_SB_SIGNPKIPSS_IMPL Impl)
        {
            Impl.Pars.Add((byte[])SBCryptoProv.__Global.SB_CTXPROP_USE_ALGORITHM_PREFIX, SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
            Impl.Pars.Add((byte[])SBCryptoProv.__Global.SB_CTXPROP_HASH_ALGORITHM, SBConstants.__Global.GetOIDByAlgorithm(Impl.WinCtx.FHashAlgorithm), 0);
            Impl.Pars.Add((byte[])SBCryptoProv.__Global.SB_CTXPROP_INPUT_IS_HASH, SBCryptoProvUtils.__Global.GetBufferFromBool(true), 0);
            Impl.Pars.Add((byte[])SBCryptoProv.__Global.SB_CTXPROP_HASH_FUNC_OID, Impl.WinCtx.FHashFuncOID, 0);
            Impl.Pars.Add((byte[])SBCryptoProv.__Global.SB_CTXPROP_ALGORITHM_SCHEME, (byte[])__Global.SB_ALGSCHEME_PSS, 0);
        }

        /// <summary>
        /// Maps an algorithm OID to the native algorithm ID blob that DecryptKey uses in its import
        /// blob. Only the eight algorithms listed are accepted, and any other OID throws with its
        /// dotted form.
        /// </summary>
        private static byte[] GetALGIDBlob(byte[] OID)
        {
            switch (SBConstants.__Global.GetAlgorithmByOID(OID, true))
            {
                case 29697:
                    return (byte[])__Global.CALG_RSA_KEYX_ID;
                case 28674:
                    return (byte[])__Global.CALG_DES_ID;
                case 28675:
                    return (byte[])__Global.CALG_3DES_ID;
                case 28676:
                    return (byte[])__Global.CALG_RC2_ID;
                case 28673:
                    return (byte[])__Global.CALG_RC4_ID;
                case 28677:
                    return (byte[])__Global.CALG_AES_128_ID;
                case 28678:
                    return (byte[])__Global.CALG_AES_192_ID;
                case 28679:
                    return (byte[])__Global.CALG_AES_256_ID;
                default:
                    throw new EElWin32CryptoProviderError(88081, "Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(OID));
            }
        }

        /// <summary>
        /// Metaclass used to register this provider as the default and to create instances by
        /// class. The static constructor makes the single Instance that the provider's methods
        /// refer to.
        /// </summary>
        public class MetaClass : TElExternalCryptoProvider.MetaClass
        {
            public static readonly TElWin32CryptoProvider.MetaClass Instance;

            protected MetaClass()
            {
            }

            static MetaClass()
            {
                Instance = new TElWin32CryptoProvider.MetaClass();
            }

            public override Type ActualType()
            {
                return typeof(TElWin32CryptoProvider);
            }

            public override void SetAsDefault()
            {
                TElWin32CryptoProvider.InternalSetAsDefault(this);
            }

            public override object @new()
            {
                // Creates a provider with default options. The other overload passes the caller's
                // options to the base constructor.
                return new TElWin32CryptoProvider();
            }

            public override object @new(TElCustomCryptoProviderOptions Options)
            {
                return new TElWin32CryptoProvider(Options);
            }
        }

        /// <summary>
        /// Carries the parameter set and Win32 context into Prepare_TElCPParameters_DecryptPKIOAEP
        /// by ref. The caller frees Pars.
        /// </summary>
        private struct wrapper_SB_DECRYPTPKI_OAEP_IMPL
        {
            public TElCPParameters Pars;
            public TElWin32CryptoContext WinCtx;
        }

        /// <summary>
        /// Same role as the OAEP wrapper, for Prepare_TElCPParameters_SignPKIPSS.
        /// </summary>
        private struct wrapper_SB_SIGNPKIPSS_IMPL
        {
            public TElCPParameters Pars;
            public TElWin32CryptoContext WinCtx;
        }
    }
}
