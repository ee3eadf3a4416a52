/*
 * Provides a base for public-key encryption, decryption, signing and verification. Each public
 * one-shot method checks capability and key, resets output state, sizes the result, then drives a
 * virtual Init, Update, Final sequence. In this class every primitive, both capability getters and
 * the array form of EstimateOutputSize throw error 88067, so a working subclass must override
 * them. Output goes through WriteToOutput, either into the in-memory FOutput array or straight to
 * a caller stream, as chosen by FOutputIsStream. Stream variants read input in 4096-byte chunks
 * and call the matching Update once per chunk. A nested MetaClass singleton carries the type-level
 * name, description, algorithm support and factory calls.
 */
namespace SBCryptoProvBuiltInPKI {
    /// <summary>
    /// Keeps per-operation state in fields, so an instance runs one operation at a time. Starting a
    /// new one through PrepareForOperation discards whatever output the previous one left.
    /// </summary>
    public class TElBuiltInPublicKeyCrypto : SBBaseClasses.TSBDisposableBase {
        
        /// <summary>
        /// Key used by every operation. Encrypt and the Verify methods require IsPublic, while
        /// Decrypt and the Sign methods require IsSecret; a null key fails the same check.
        /// </summary>
        protected internal SBCryptoProv.TElCustomCryptoKey FKeyMaterial;
        
        /// <summary>
        /// In-memory result, grown by WriteToOutput when output is not a stream. The byte-array
        /// methods compare its length with OutSize after Final.
        /// </summary>
        protected internal byte[] FOutput;
        
        /// <summary>
        /// Target stream for WriteToOutput, used only while FOutputIsStream is true. The stream
        /// variants set it to the caller's stream, and PrepareForOperation clears it.
        /// </summary>
        protected internal System.IO.Stream FOutputStream;
        
        /// <summary>
        /// Chooses the output path in WriteToOutput. True sends bytes to FOutputStream and leaves
        /// FOutput untouched.
        /// </summary>
        protected internal bool FOutputIsStream;
        
        /// <summary>
        /// Cleared by Reset and PrepareForOperation; nothing in this class sets or reads it
        /// otherwise.
        /// </summary>
        protected internal bool FFinished;
        
        /// <summary>
        /// Not read anywhere in this class; it is only stored and returned through the InputIsHash
        /// property.
        /// </summary>
        protected internal bool FInputIsHash;
        
        /// <summary>
        /// No code in this class assigns it; Destroy only drops the reference.
        /// </summary>
        protected internal SBCryptoProv.TElCustomCryptoProvider FCryptoProvider;
        
        /// <summary>
        /// Set to hcupAuto by the parameterless constructor, which the OID and Alg constructors
        /// also reach through this().
        /// </summary>
        protected internal SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy FHardwareCryptoUsePolicy;
        
        /// <summary>
        /// Read through SupportsEncryption, which every Encrypt and Decrypt overload checks first.
        /// Here it throws instead of returning false, so calling those methods on this class raises
        /// 88067 from the property itself.
        /// </summary>
        protected internal virtual bool GetSupportsEncryption() {
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");
        }
        
        /// <summary>
        /// Read through SupportsSigning, which gates every Sign, SignDetached, Verify and
        /// VerifyDetached overload. Like the encryption getter, it throws here rather than
        /// returning false.
        /// </summary>
        protected internal virtual bool GetSupportsSigning() {
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");
        }
        
        /// <summary>
        /// The KeyMaterial setter routes through this virtual method, so an override sees every
        /// assignment made through the property.
        /// </summary>
        protected internal virtual void SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material) {
            FKeyMaterial = Material;
        }
        
        /// <summary>
        /// In memory mode this appends: with FOutput at 10 bytes and Size 5, the array grows to 15
        /// and Buffer[Index..Index+4] lands at positions 10 to 14. In stream mode the bytes are
        /// written on and nothing is kept.
        /// </summary>
        protected internal virtual void WriteToOutput(byte[] Buffer, int Index, int Size) {
            if (FOutputIsStream) {
                FOutputStream.Write(Buffer, Index, Size);
            }
            else {
                int OldSize = SBUtils.__Global.Length(FOutput);
                SBUtils.__Global.SetLength(ref FOutput, OldSize + Size);
                SBUtils.__Global.SBMove(Buffer, Index, FOutput, OldSize, Size);
            } 
        }
        
        /// <summary>
        /// Same body as PrepareForOperation. Neither one touches FKeyMaterial, so the key survives
        /// from one operation to the next.
        /// </summary>
        protected internal virtual void Reset() {
            SBUtils.__Global.SetLength(ref FOutput, 0);
            FOutputStream = null;
            FOutputIsStream = false;
            FFinished = false;
        }
        
        /// <summary>
        /// Called by every public operation except the byte-array VerifyDetached, before sizing and
        /// before Init, so output from an earlier run never leaks into the next result.
        /// </summary>
        protected internal virtual void PrepareForOperation() {
            SBUtils.__Global.SetLength(ref FOutput, 0);
            FOutputStream = null;
            FOutputIsStream = false;
            FFinished = false;
        }
        
        /// <summary>
        /// Routes through the base MetaClass.Instance. DoIsAlgorithmSupported in this class returns
        /// false for any Alg or OID.
        /// </summary>
        protected internal static bool IsAlgorithmSupported(int Alg) {
            return DoIsAlgorithmSupported(TElBuiltInPublicKeyCrypto.MetaClass.Instance, Alg);
 
        }
        
        protected internal static bool IsAlgorithmSupported(byte[] OID) {
            return DoIsAlgorithmSupported(TElBuiltInPublicKeyCrypto.MetaClass.Instance, OID);
 
        }
        
        /// <summary>
        /// Resolves to "Empty" through DoGetName with the base metaclass.
        /// </summary>
        protected internal static string GetName() {
            return DoGetName(TElBuiltInPublicKeyCrypto.MetaClass.Instance);
 
        }
        
        protected internal static string GetDescription() {
            return DoGetDescription(TElBuiltInPublicKeyCrypto.MetaClass.Instance);
 
        }
        
        /// <summary>
        /// The OID is ignored here; construction only chains to the parameterless constructor.
        /// </summary>
        public TElBuiltInPublicKeyCrypto(byte[] OID) : this() {

        }
        
        /// <summary>
        /// The Alg value is ignored here as well; only the parameterless constructor runs.
        /// </summary>
        public TElBuiltInPublicKeyCrypto(int Alg) : this() {

        }
        
        public TElBuiltInPublicKeyCrypto() {
            FHardwareCryptoUsePolicy = SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy.hcupAuto;
        }
        
        /// <summary>
        /// Releases the output array and drops the references to key, stream and provider before
        /// the base teardown. The caller's stream itself is not closed here.
        /// </summary>
        public override void Destroy() {
            SBUtils.__Global.ReleaseArray(ref FOutput);
            FKeyMaterial = null;
            FOutputStream = null;
            FCryptoProvider = null;
            base.Destroy();
        }
        
        /// <summary>
        /// The Sign methods pass false and the SignDetached methods pass true. The byte-array and
        /// stream forms use the same flag for each kind.
        /// </summary>
        public virtual void SignInit(bool Detached) {
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");
        }
        
        public virtual void SignUpdate(byte[] Buffer, int Index, int Size) {
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");
        }
        
        /// <summary>
        /// The byte-array Sign methods pass the caller's buffer, index and size by ref. The stream
        /// forms pass an empty array with size zero and discard what comes back.
        /// </summary>
        public virtual void SignFinal(ref byte[] Buffer, int StartIndex, ref int Size) {
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");
        }
        
        /// <summary>
        /// Encrypt calls this once, then EncryptUpdate once per input block, then EncryptFinal in a
        /// finally block.
        /// </summary>
        public virtual void EncryptInit() {
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");
        }
        
        public virtual void EncryptUpdate(byte[] Buffer, int Index, int Size) {
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");
        }
        
        public virtual void EncryptFinal() {
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");
        }
        
        /// <summary>
        /// Decrypt uses the same Init, Update and Final order as Encrypt, with DecryptFinal always
        /// reached through finally.
        /// </summary>
        public virtual void DecryptInit() {
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");
        }
        
        public virtual void DecryptUpdate(byte[] Buffer, int Index, int Size) {
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");
        }
        
        public virtual void DecryptFinal() {
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");
        }
        
        /// <summary>
        /// Verify passes false with no signature, so the signature travels in the input.
        /// VerifyDetached passes true with the separate signature bytes.
        /// </summary>
        public virtual void VerifyInit(bool Detached, byte[] Signature, int Index, int SigSize) {
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");
        }
        
        public virtual void VerifyUpdate(byte[] Buffer, int Index, int Size) {
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");
        }
        
        /// <summary>
        /// The integer this returns becomes the result of Verify and VerifyDetached unchanged.
        /// </summary>
        public virtual int VerifyFinal() {
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");
        }
        
        /// <summary>
        /// Zero OutSize acts as a size query. With an estimate of 256, OutSize 0 returns with
        /// OutSize set to 256 and nothing encrypted; OutSize 100 throws 88080; OutSize 300 runs and
        /// leaves OutSize at the real length.
        /// </summary>
        public void Encrypt(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize) {
            if (!SupportsEncryption) {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");
            } 
            
            if (!((FKeyMaterial != null) && FKeyMaterial.IsPublic)) {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88098, "Public key not found");
            } 
            
            PrepareForOperation();
            // Passes the input to the subclass estimate. The value is cast to int and taken as an
            // upper bound for the output.
            int SizeToEncrypt = (int)EstimateOutputSize(InBuffer, InIndex, InSize, TSBBuiltInPublicKeyOperation.pkoEncrypt);
            if (SizeToEncrypt > OutSize) {
                if (OutSize == 0) {
                    OutSize = SizeToEncrypt;
                    return ;
                }
                else {
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
                } 
                
            } 
            
            // EncryptFinal sits in finally, so it runs even when EncryptUpdate throws. If Final
            // also throws, its exception replaces the first one.
            EncryptInit();
            try {
                EncryptUpdate(InBuffer, InIndex, InSize);
            }
            finally {
                EncryptFinal();
            }
            // Checked after Final because the estimate only let the call through. Output longer
            // than OutSize is reported rather than copied.
            if (SBUtils.__Global.Length(FOutput) > OutSize) {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Primitive operation failed");
            } 
            
            // OutSize is reduced to the bytes actually produced, and only those are copied to
            // OutBuffer at OutIndex.
            OutSize = SBUtils.__Global.Length(FOutput);
            SBUtils.__Global.SBMove(FOutput, 0, OutBuffer, OutIndex, OutSize);
        }
        
        /// <summary>
        /// Streams the result straight to OutStream instead of building FOutput. There is no size
        /// query or OutSize check in this form.
        /// </summary>
        public void Encrypt(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0) {
            int n = 0;
            byte[] ChunkBuf = null;
            
            if (!SupportsEncryption) {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");
            } 
            
            if (!((FKeyMaterial != null) && FKeyMaterial.IsPublic)) {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88098, "Public key not found");
            } 
            
            SBUtils.__Global.SetLength(ref ChunkBuf, 4096);
            PrepareForOperation();
            // Count 0 means the rest of the input stream. Reading Length and Position requires a
            // seekable stream, and the long difference is cast to int.
            if (Count == 0) {
                Count = (int)(InStream.Length - InStream.Position);
            } 
            
            // The returned estimate is not used, but a throwing override still stops the operation
            // before EncryptInit.
            EstimateOutputSize(null, 0, Count, TSBBuiltInPublicKeyOperation.pkoEncrypt);
            // Output is routed to the stream only after PrepareForOperation has cleared it, so
            // this setting holds for the whole operation.
            FOutputStream = OutStream;
            FOutputIsStream = true;
            EncryptInit();
            try {
                // For 10000 bytes the loop reads 4096, 4096, then 1808, and Count reaches 0. Each
                // Read asks for at most the smaller of 4096 and the remaining Count.
                while (Count > 0) {
                    n = InStream.Read(ChunkBuf, 0, (int)SBUtils.__Global.Min(SBUtils.__Global.Length(ChunkBuf), Count));
                    // A stream that ends early stops the loop, and only the bytes already read are
                    // processed.
                    if (n <= 0) {
                        break;
                    }
                    EncryptUpdate(ChunkBuf, 0, n);
                    Count -= n;
                }
            }
            finally {
                EncryptFinal();
            }
            // Released only on normal completion. An exception from Update or Final leaves the
            // chunk buffer to the garbage collector.
            SBUtils.__Global.ReleaseArray(ref ChunkBuf);
        }
        
        /// <summary>
        /// Gated by SupportsEncryption, the same as Encrypt, but it needs a secret key. The
        /// size-query and buffer protocol match Encrypt exactly.
        /// </summary>
        public void Decrypt(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize) {
            if (!SupportsEncryption) {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");
            } 
            
            if (!((FKeyMaterial != null) && FKeyMaterial.IsSecret)) {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88098, "Secret key not found");
            } 
            
            PrepareForOperation();
            // Estimates the size for pkoDecrypt. Zero OutSize returns this value without
            // decrypting.
            int SizeToEncrypt = (int)EstimateOutputSize(InBuffer, InIndex, InSize, TSBBuiltInPublicKeyOperation.pkoDecrypt);
            if (SizeToEncrypt > OutSize) {
                if (OutSize == 0) {
                    OutSize = SizeToEncrypt;
                    return ;
                }
                else {
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
                } 
                
            } 
            
            // DecryptFinal runs in finally even if DecryptUpdate throws.
            DecryptInit();
            try {
                DecryptUpdate(InBuffer, InIndex, InSize);
            }
            finally {
                DecryptFinal();
            }
            if (SBUtils.__Global.Length(FOutput) > OutSize) {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Primitive operation failed");
            } 
            
            OutSize = SBUtils.__Global.Length(FOutput);
            SBUtils.__Global.SBMove(FOutput, 0, OutBuffer, OutIndex, OutSize);
        }
        
        /// <summary>
        /// Stream form of Decrypt. It uses the same chunked loop and Count rule as the stream
        /// Encrypt, and writes the plaintext straight to OutStream.
        /// </summary>
        public void Decrypt(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0) {
            
            int n = 0;
            byte[] ChunkBuf = null;
            
            if (!SupportsEncryption) {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");
            } 
            
            if (!((FKeyMaterial != null) && FKeyMaterial.IsSecret)) {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88098, "Secret key not found");
            } 
            
            SBUtils.__Global.SetLength(ref ChunkBuf, 4096);
            PrepareForOperation();
            if (Count == 0) {
                Count = (int)(InStream.Length - InStream.Position);
            } 
            
            EstimateOutputSize(null, 0, Count, TSBBuiltInPublicKeyOperation.pkoDecrypt);
            FOutputStream = OutStream;
            FOutputIsStream = true;
            DecryptInit();
            try {
                while (Count > 0) {
                    n = InStream.Read(ChunkBuf, 0, (int)SBUtils.__Global.Min(SBUtils.__Global.Length(ChunkBuf), Count));
                    if (n <= 0) {
                        break;
                    }
                    DecryptUpdate(ChunkBuf, 0, n);
                    Count -= n;
                }
            }
            finally {
                DecryptFinal();
            }
            SBUtils.__Global.ReleaseArray(ref ChunkBuf);
        }
        
        /// <summary>
        /// Uses the same size-query protocol as Encrypt, but SignFinal fills OutBuffer and OutSize
        /// directly and nothing is copied from FOutput afterwards.
        /// </summary>
        public void Sign(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize) {
            if (!SupportsSigning) {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");
            } 
            
            if (!((FKeyMaterial != null) && FKeyMaterial.IsSecret)) {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88098, "Secret key not found");
            } 
            
            PrepareForOperation();
            int SizeToEncrypt = (int)EstimateOutputSize(InBuffer, InIndex, InSize, TSBBuiltInPublicKeyOperation.pkoSign);
            if (SizeToEncrypt > OutSize) {
                if (OutSize == 0) {
                    OutSize = SizeToEncrypt;
                    return ;
                }
                else {
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
                } 
                
            } 
            
            // False selects a signature that is not detached. SignDetached passes true at this
            // point.
            SignInit(false);
            try {
                SignUpdate(InBuffer, InIndex, InSize);
            }
            finally {
                // The caller's buffer, index and size go to SignFinal by ref, so whatever the
                // override writes or sets is what the caller gets back.
                SignFinal(ref OutBuffer, OutIndex, ref OutSize);
            }
            // Compares FOutput's length with the OutSize that SignFinal left behind.
            if (SBUtils.__Global.Length(FOutput) > OutSize) {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Primitive operation failed");
            } 
            
        }
        
        /// <summary>
        /// Stream form of Sign. The chunks go to SignUpdate, and the signature bytes reach
        /// OutStream only through the subclass, since output is routed to the stream before
        /// SignInit.
        /// </summary>
        public void Sign(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0) {
            
            int n = 0;
            byte[] ChunkBuf = null;
            
            if (!SupportsSigning) {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");
            } 
            
            if (!((FKeyMaterial != null) && FKeyMaterial.IsSecret)) {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88098, "Secret key not found");
            } 
            
            SBUtils.__Global.SetLength(ref ChunkBuf, 4096);
            PrepareForOperation();
            if (Count == 0) {
                Count = (int)(InStream.Length - InStream.Position);
            } 
            
            EstimateOutputSize(null, 0, Count, TSBBuiltInPublicKeyOperation.pkoSign);
            FOutputStream = OutStream;
            FOutputIsStream = true;
            SignInit(false);
            try {
                while (Count > 0) {
                    n = InStream.Read(ChunkBuf, 0, (int)SBUtils.__Global.Min(SBUtils.__Global.Length(ChunkBuf), Count));
                    if (n <= 0) {
                        break;
                    }
                    SignUpdate(ChunkBuf, 0, n);
                    Count -= n;
                }
            }
            finally {
                // SignFinal needs a ref buffer and size, so it gets an empty array and zero.
                // Whatever it returns in them is discarded.
                n = 0;
                byte[] TmpBuf = SBUtils.__Global.EmptyArray();
                SignFinal(ref TmpBuf, 0, ref n);
            }
            SBUtils.__Global.ReleaseArray(ref ChunkBuf);
        }
        
        /// <summary>
        /// Same as Sign except that it sizes for pkoSignDetached and passes true to SignInit.
        /// </summary>
        public void SignDetached(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize) {
            if (!SupportsSigning) {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");
            } 
            
            if (!((FKeyMaterial != null) && FKeyMaterial.IsSecret)) {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88098, "Secret key not found");
            } 
            
            PrepareForOperation();
            int SizeToEncrypt = (int)EstimateOutputSize(InBuffer, InIndex, InSize, TSBBuiltInPublicKeyOperation.pkoSignDetached);
            if (SizeToEncrypt > OutSize) {
                if (OutSize == 0) {
                    OutSize = SizeToEncrypt;
                    return ;
                }
                else {
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
                } 
                
            } 
            
            SignInit(true);
            try {
                SignUpdate(InBuffer, InIndex, InSize);
            }
            finally {
                SignFinal(ref OutBuffer, OutIndex, ref OutSize);
            }
            if (SBUtils.__Global.Length(FOutput) > OutSize) {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Primitive operation failed");
            } 
            
        }
        
        /// <summary>
        /// Stream form of SignDetached. It matches the stream Sign apart from the operation kind
        /// passed to the estimate and the detached flag.
        /// </summary>
        public void SignDetached(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0) {
            
            int n = 0;
            byte[] ChunkBuf = null;
            
            if (!SupportsSigning) {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");
            } 
            
            if (!((FKeyMaterial != null) && FKeyMaterial.IsSecret)) {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88098, "Secret key not found");
            } 
            
            SBUtils.__Global.SetLength(ref ChunkBuf, 4096);
            PrepareForOperation();
            if (Count == 0) {
                Count = (int)(InStream.Length - InStream.Position);
            } 
            
            EstimateOutputSize(null, 0, Count, TSBBuiltInPublicKeyOperation.pkoSignDetached);
            FOutputStream = OutStream;
            FOutputIsStream = true;
            SignInit(true);
            try {
                while (Count > 0) {
                    n = InStream.Read(ChunkBuf, 0, (int)SBUtils.__Global.Min(SBUtils.__Global.Length(ChunkBuf), Count));
                    if (n <= 0) {
                        break;
                    }
                    SignUpdate(ChunkBuf, 0, n);
                    Count -= n;
                }
            }
            finally {
                n = 0;
                byte[] TmpBuf = SBUtils.__Global.EmptyArray();
                SignFinal(ref TmpBuf, 0, ref n);
            }
            SBUtils.__Global.ReleaseArray(ref ChunkBuf);
        }
        
        /// <summary>
        /// Requires a public key. Zero OutSize is a size query, and the output recovered in FOutput
        /// is copied to OutBuffer after VerifyFinal.
        /// </summary>
        public int Verify(byte[] InBuffer, int InIndex, int InSize, ref byte[] OutBuffer, int OutIndex, ref int OutSize) {
            int Verify_local = 0;
            if (!SupportsSigning) {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");
            } 
            
            if (!((FKeyMaterial != null) && FKeyMaterial.IsPublic)) {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88098, "Public key not found");
            } 
            
            PrepareForOperation();
            int SizeToEncrypt = (int)EstimateOutputSize(InBuffer, InIndex, InSize, TSBBuiltInPublicKeyOperation.pkoVerify);
            if (SizeToEncrypt > OutSize) {
                if (OutSize == 0) {
                    OutSize = SizeToEncrypt;
                    // The size query returns 3 with OutSize set to the estimate, and no
                    // verification runs.
                    return 3;
                }
                else {
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Buffer too small");
                } 
                
            } 
            
            // No separate signature is given, so the subclass reads it from the input passed to
            // VerifyUpdate.
            VerifyInit(false, null, 0, 0);
            try {
                VerifyUpdate(InBuffer, InIndex, InSize);
            }
            finally {
                // The result is taken in finally. If VerifyUpdate throws, VerifyFinal still runs,
                // but the exception propagates and the value is lost.
                Verify_local = VerifyFinal();
            }
            if (SBUtils.__Global.Length(FOutput) > OutSize) {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88080, "Primitive operation failed");
            } 
            
            // Copies the output recovered during verification. OutSize is reduced to its actual
            // length, as in Encrypt.
            OutSize = SBUtils.__Global.Length(FOutput);
            SBUtils.__Global.SBMove(FOutput, 0, OutBuffer, OutIndex, OutSize);
            return Verify_local;
        }
        
        /// <summary>
        /// Stream form of Verify. Recovered output goes to OutStream, and the return value comes
        /// from VerifyFinal.
        /// </summary>
        public int Verify(System.IO.Stream InStream, System.IO.Stream OutStream, int Count = 0) {
            int Verify_local = 0;
            
            int n = 0;
            byte[] ChunkBuf = null;
            
            if (!SupportsSigning) {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");
            } 
            
            if (!((FKeyMaterial != null) && FKeyMaterial.IsPublic)) {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88098, "Public key not found");
            } 
            
            SBUtils.__Global.SetLength(ref ChunkBuf, 4096);
            PrepareForOperation();
            if (Count == 0) {
                Count = (int)(InStream.Length - InStream.Position);
            } 
            
            EstimateOutputSize(null, 0, Count, TSBBuiltInPublicKeyOperation.pkoVerify);
            FOutputStream = OutStream;
            FOutputIsStream = true;
            VerifyInit(false, null, 0, 0);
            try {
                while (Count > 0) {
                    n = InStream.Read(ChunkBuf, 0, (int)SBUtils.__Global.Min(SBUtils.__Global.Length(ChunkBuf), Count));
                    if (n <= 0) {
                        break;
                    }
                    VerifyUpdate(ChunkBuf, 0, n);
                    Count -= n;
                }
            }
            finally {
                Verify_local = VerifyFinal();
            }
            SBUtils.__Global.ReleaseArray(ref ChunkBuf);
            return Verify_local;
        }
        
        /// <summary>
        /// Unlike the other public operations, this one calls neither PrepareForOperation nor
        /// EstimateOutputSize. It reads no output, and it returns VerifyFinal's value.
        /// </summary>
        public int VerifyDetached(byte[] InBuffer, int InIndex, int InSize, byte[] SigBuffer, int SigIndex, int SigSize) {
            int Result = 0;
            if (!SupportsSigning) {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");
            } 
            
            if (!((FKeyMaterial != null) && FKeyMaterial.IsPublic)) {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88098, "Public key not found");
            } 
            
            // The signature is passed whole at Init, and the data follows through VerifyUpdate.
            VerifyInit(true, SigBuffer, SigIndex, SigSize);
            try {
                VerifyUpdate(InBuffer, InIndex, InSize);
            }
            finally {
                Result = VerifyFinal();
            }
            return Result;
        }
        
        /// <summary>
        /// InCount and SigCount of 0 each mean the rest of their stream. The signature is read
        /// fully into memory before any data is processed.
        /// </summary>
        public int VerifyDetached(System.IO.Stream InStream, System.IO.Stream SigStream, int InCount = 0, int SigCount = 0) {
            int n = 0;
            byte[] ChunkBuf = null;
            byte[] SigBuf = null;
            int Result = 0;
            // This outer try releases both buffers on every path, including the exceptions thrown
            // by the checks below.
            try {
                if (!SupportsSigning) {
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");
                } 
                
                if (!((FKeyMaterial != null) && FKeyMaterial.IsPublic)) {
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88098, "Public key not found");
                } 
                
                SBUtils.__Global.SetLength(ref ChunkBuf, 4096);
                PrepareForOperation();
                if (InCount == 0) {
                    InCount = (int)(InStream.Length - InStream.Position);
                } 
                
                if (SigCount == 0) {
                    SigCount = (int)(SigStream.Length - SigStream.Position);
                } 
                
                // Sized to the requested count. The read below may fill less of it.
                SBUtils.__Global.SetLength(ref SigBuf, SigCount);
                // Reads until SigCount bytes have arrived or the stream ends. Only the bytes
                // actually read are passed on.
                int SigRead = SBStreams.__Global.StreamRead(SigStream, ref SigBuf, 0, SigCount);
                // Passes SigRead rather than SigCount, so a short signature stream gives
                // VerifyInit only the bytes that arrived.
                VerifyInit(true, SigBuf, 0, SigRead);
                try {
                    while (InCount > 0) {
                        // Chunked like the other stream methods: at most 4096 bytes per read,
                        // stopping when InCount reaches 0 or the stream ends.
                        n = InStream.Read(ChunkBuf, 0, (int)SBUtils.__Global.Min(SBUtils.__Global.Length(ChunkBuf), InCount));
                        if (n <= 0) {
                            break;
                        }
                        VerifyUpdate(ChunkBuf, 0, n);
                        InCount -= n;
                    }
                }
                finally {
                    Result = VerifyFinal();
                }
            }
            finally {
                SBUtils.__Global.ReleaseArray(ref SigBuf);
                SBUtils.__Global.ReleaseArray(ref ChunkBuf);
            }
            return Result;
        }
        
        /// <summary>
        /// Subclasses return an upper bound on the output for the given operation. The byte-array
        /// methods compare it with OutSize, and the stream methods call it only before Init.
        /// </summary>
        public virtual long EstimateOutputSize(byte[] InBuffer, long InIndex, long InSize, TSBBuiltInPublicKeyOperation Operation) {
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError(88067, "Unsupported operation");
        }
        
        /// <summary>
        /// Asks for a size without data by passing an empty array at index 0, so an override that
        /// looks at the buffer gets a zero-length array rather than null.
        /// </summary>
        public virtual long EstimateOutputSize(long InSize, TSBBuiltInPublicKeyOperation Operation) {
            
            byte[] Buffer = null;
            SBUtils.__Global.SetLength(ref Buffer, 0);
            long Result = EstimateOutputSize(Buffer, 0, InSize, Operation);
            return Result;
        }
        
        /// <summary>
        /// Reads come straight from the field, while writes pass through the virtual
        /// SetKeyMaterial.
        /// </summary>
        public SBCryptoProv.TElCustomCryptoKey KeyMaterial {
            get { return FKeyMaterial; }
            set { SetKeyMaterial(value); }
        }
        
        /// <summary>
        /// Each read calls the virtual getter. On this class that throws rather than returning
        /// false.
        /// </summary>
        public bool SupportsEncryption {
            get { return GetSupportsEncryption(); }
        }
        
        public bool SupportsSigning {
            get { return GetSupportsSigning(); }
        }
        
        /// <summary>
        /// Only stored here; whether an override treats the input as a ready hash is up to that
        /// override.
        /// </summary>
        public bool InputIsHash {
            get { return FInputIsHash; }
            set { FInputIsHash = value; }
        }
        
        public SBCryptoProvBuiltIn.TSBHardwareCryptoUsePolicy HardwareCryptoUsePolicy {
            get { return FHardwareCryptoUsePolicy; }
            set { FHardwareCryptoUsePolicy = value; }
        }
        
        /// <summary>
        /// Returns the base singleton here. It is virtual, so a derived class can report its own
        /// metaclass.
        /// </summary>
        public virtual TElBuiltInPublicKeyCrypto.MetaClass GetMetaClass() {
            return TElBuiltInPublicKeyCrypto.MetaClass.Instance;
        }
        
        /// <summary>
        /// Meta is not used, and the result is false for any Alg.
        /// </summary>
        protected internal static bool DoIsAlgorithmSupported(TElBuiltInPublicKeyCrypto.MetaClass Meta, int Alg) {
            bool Result = false;
            return Result;
        }
        
        /// <summary>
        /// Meta is not used, and the result is false for any OID, including null.
        /// </summary>
        protected internal static bool DoIsAlgorithmSupported(TElBuiltInPublicKeyCrypto.MetaClass Meta, byte[] OID) {
            bool Result = false;
            return Result;
        }
        
        protected internal static string DoGetName(TElBuiltInPublicKeyCrypto.MetaClass Meta) {
            string Result = null;
            Result = "Empty";
            return Result;
        }
        
        protected internal static string DoGetDescription(TElBuiltInPublicKeyCrypto.MetaClass Meta) {
            string Result = null;
            Result = "Base class for public key encryption. Do not instantiate.";
            return Result;
        }
        
        /// <summary>
        /// Type-level descriptor. The static methods of the outer class pass Instance to the Do
        /// methods, and its virtual members let a derived metaclass answer for its own type.
        /// </summary>
        public class MetaClass {
            
            /// <summary>
            /// Created once by the static constructor below, and never null after type
            /// initialization.
            /// </summary>
            public static readonly SBCryptoProvBuiltInPKI.TElBuiltInPublicKeyCrypto.MetaClass Instance;
            
            /// <summary>
            /// Protected, so new metaclasses come only from this type's static constructor or from
            /// derived metaclasses.
            /// </summary>
            protected MetaClass() {
                
            }
            
            static MetaClass() {
                Instance = new MetaClass();
            }
            
            public virtual System.Type ActualType() {
                return typeof(SBCryptoProvBuiltInPKI.TElBuiltInPublicKeyCrypto);
            }
            
            protected internal virtual bool IsAlgorithmSupported(int Alg) {
                return DoIsAlgorithmSupported(this, Alg);
 
            }
            
            protected internal virtual bool IsAlgorithmSupported(byte[] OID) {
                return DoIsAlgorithmSupported(this, OID);
 
            }
            
            protected internal virtual string GetName() {
                return DoGetName(this);
 
            }
            
            protected internal virtual string GetDescription() {
                return DoGetDescription(this);
 
            }
            
            /// <summary>
            /// Each factory builds the base type, whose constructors ignore the OID or Alg they are
            /// given.
            /// </summary>
            public virtual object @new(byte[] OID) {
                return new TElBuiltInPublicKeyCrypto(OID);
            }
            
            public virtual object @new(int Alg) {
                return new TElBuiltInPublicKeyCrypto(Alg);
            }
            
            public virtual object @new() {
                return new TElBuiltInPublicKeyCrypto();
            }
        }
    }
}
