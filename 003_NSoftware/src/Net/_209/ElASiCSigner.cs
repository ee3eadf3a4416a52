/*
 * Signs, timestamps, upgrades and asynchronously completes ASiC containers. Each call builds a
 * fresh container object, fills or changes it, and writes it back out. The container operations
 * share one path. CreateManagedComp builds a container wired to this object's callbacks.
 * BeforeOperation opens an existing container from a file, byte array or stream, although DoSign
 * creates a new container when no input is given. The operation then adds or changes a CAdES,
 * XAdES or timestamp signature, and AfterOperation writes the result to a file, a stream or
 * OutputBytes. FValidator holds the timestamp, trust, revocation and policy settings shared by all
 * operations, and the owner's Fire methods carry notifications and external-sign requests out to
 * the caller. Asynchronous signing is split in two: SignAsyncBegin returns a saved state as text,
 * and SignAsyncEnd loads that state and completes the last signature of the container it opens.
 */
namespace Net._209
{
    using System;
    using System.IO;

    /// <summary>
    /// Signer component that owns a validator, a file-system adapter and an external-crypto
    /// settings object. When the constructor's Owner is a TElASiCSignerOwner, that owner receives
    /// every notification, store callback and external-sign request produced here.
    /// </summary>
    [SBOnlineComponent("ASiCSigner", 0x2001, "")]
    public class ElASiCSigner : SBComponent
    {
        /// <summary>
        /// Bit of the eighth entry of CmsOptionNames: 1 &lt;&lt; 7 = 128, the same mask
        /// GetCmsOptionMask returns for "CmsOptForceSigningCertificateV2Usage".
        /// TuneBESSignatureProcessor tests it directly to set the processor's
        /// ForceSigningCertificateV2 flag, in addition to the general bit copying done by
        /// FillCMSSignatureOptions.
        /// </summary>
        private const int CmsOptForceSigningCertificateV2Usage = 128;

        /// <summary>
        /// An option's position in this array defines its bit: entry i maps to 1 &lt;&lt; i, so the
        /// 18 names cover bits 0 to 17 of FSigningOptions and FCMSSigningOptions.
        /// ApplySigningOption writes the same bit straight into TElCMSSignature.SigningOptions, so
        /// the order has to match that property's bit layout. Inserting or reordering names shifts
        /// every later bit and changes which flag each config name controls.
        /// </summary>
        private static readonly string[] CmsOptionNames = new string[]
        {
            "CmsOptInsertMessageDigests",
            "CmsOptInsertSigningTime",
            "CmsOptInsertContentType",
            "CmsOptUseGeneralizedTimeFormat",
            "CmsOptIncludeCertToMessage",
            "CmsOptIncludeCertToAttributes",
            "CmsOptImzagerMIMCompatibility",
            "CmsOptForceSigningCertificateV2Usage",
            "CmsOptAnnexKArchiveTimestampV2Mode",
            "CmsOptDigitPADSSCompatibility",
            "CmsOptCompareRDNAsStrings",
            "CmsOptIgnoreDERReqInArchiveTimestamps",
            "CmsOptSkipEnvContentInfoOnSigArchival",
            "CmsOptUseGenericSigAlgorithmOIDs",
            "CmsOptUsePlainContentForTimestampHashes",
            "CmsOptUseATSHashIndexV1",
            "CmsOptCheckATSHashIndexElements",
            "CmsOptDEREncodeContentForATSv2"
        };

        protected TSBASiCSignerNotificationEvent FOnExternalSign;
        protected TSBASiCSignerStoreCertificateEvent FOnStoreCertificate;
        protected TSBASiCSignerStoreCRLEvent FOnStoreCRL;
        protected TSBASiCSignerStoreOCSPResponseEvent FOnStoreOCSPResponse;
        
        /// <summary>
        /// Set only when the constructor's Owner has the right type. Every notification, store and
        /// external-sign path checks it for null. Without an owner these paths do nothing, or
        /// return empty bytes in the external-sign case.
        /// </summary>
        protected TElASiCSignerOwner FOwner;
        /// <summary>
        /// Used only to expand wildcard entries of the source list in GetSourceFiles, through its
        /// path separator and directory enumeration.
        /// </summary>
        protected SBDiskFSAdapter.TElDiskFileSystemAdapter FFSAdapter;
        /// <summary>
        /// Raw entries from the SourceFiles property, either plain paths or wildcard patterns. They
        /// are resolved in GetSourceFiles at signing time rather than when the property is set.
        /// </summary>
        protected SBStringList.TElStringList FSourceFiles;
        /// <summary>
        /// One of three input sources: a file name, a caller-owned stream, or a byte array that is
        /// copied into FInBuffer before opening. BeforeOperation rejects a file name together with
        /// a stream. When no file is given, non-empty bytes take precedence over the stream.
        /// </summary>
        protected string FInputFile;
        protected Stream FInputStream;
        protected byte[] FInputBytes;
        /// <summary>
        /// Filled by AfterOperation only when neither OutputFile nor OutputStream is set, and
        /// emptied at the start of every BeforeOperation.
        /// </summary>
        protected byte[] FOutputBytes;
        protected string FOutputFile;
        protected Stream FOutputStream;
        /// <summary>
        /// In-memory document that is added to the container under FSourceName. It is used only
        /// when both the bytes and the name are non-empty; otherwise it is silently ignored.
        /// </summary>
        protected byte[] FSourceBytes;
        
        protected string FSourceName;
        protected string FProfile;
        protected string FTempPath;
        /// <summary>
        /// Holds a TSBASiCLevel value as an int. The Level setter limits it to the range alUnknown
        /// to alA.
        /// </summary>
        protected int FLevel;
        protected bool FExtended;
        /// <summary>
        /// Reused buffer that receives a copy of FInputBytes each time a container is opened from
        /// bytes. It is owned here and freed in Destroy.
        /// </summary>
        protected MemoryStream FInBuffer;
        
        protected int FSignatureType;
        
        /// <summary>
        /// FRefMimeType is given to every manifest reference. FRefHashAlgorithm, when non-empty,
        /// replaces the signature hash for manifest and XAdES reference digests. FXmlRefID, when
        /// non-empty, becomes the ID of every XML reference of a XAdES signature.
        /// </summary>
        protected string FRefMimeType;
        protected string FRefHashAlgorithm;
        protected string FXmlRefID;
        protected string FHashAlgorithm;

        /// <summary>
        /// Content-type OID in dotted string form, exposed only through the ContentType config
        /// property. CAdES signing turns it into OID bytes, or into an empty array when the string
        /// is empty.
        /// </summary>
        protected string FOID;
        /// <summary>
        /// Owned object created by the SigningCertificate setter and freed in Destroy. DoSign and
        /// the PSS option code read its NativeCertificate.
        /// </summary>
        protected TElASiCCertificate FSigningCertificate;
        /// <summary>
        /// FSigningChainInternal exists from construction until Destroy and is the chain actually
        /// used for signing. FSigningChain is what the property returns: either that same object,
        /// or null after null was assigned.
        /// </summary>
        protected TElASiCCertificateChain FSigningChainInternal;
        protected TElASiCCertificateChain FSigningChain;

        /// <summary>
        /// Copied into each container by CreateManagedComp, so a change affects only containers
        /// created afterwards.
        /// </summary>
        protected bool FUseUTF8Filenames;
        protected bool FGenerateMetaInfEntry;
        protected int FASiCOptions;
        
        /// <summary>
        /// Central settings and results object. Timestamp server, revocation and trust lists,
        /// policy fields, claimed time and chain results are all stored here, and the public
        /// properties further down read and write it directly.
        /// </summary>
        protected TElExtendedCMSValidator FValidator;
        /// <summary>
        /// Zero-based position counted across all signature entries of all signatures in container
        /// order. Timestamp and Upgrade act on the entry at this position, and a standalone
        /// timestamp signature counts as one entry.
        /// </summary>
        protected int FSignatureIndex;
        protected TElASiCExternalCryptoClass FExternalCrypto;
        
        /// <summary>
        /// ASyncState carries the state created by the async callbacks until SignAsyncBegin
        /// serialises and frees it. ASyncFormat and ASyncSign record the mode of the current DoSign
        /// call, because the container callbacks read them later, while signing is under way.
        /// </summary>
        protected SBDC.TElDCAsyncState ASyncState;
        protected bool ASyncFormat;
        protected bool ASyncSign;
        protected string ASyncDocumentID;
        /// <summary>
        /// Two masks over the CmsOptionNames bits. A bit in FSigningOptions forces that option on,
        /// a bit in FCMSSigningOptions forces it off, and a bit in neither leaves the signature's
        /// own value. SetSigningOptionValue keeps the two masks disjoint.
        /// </summary>
        protected int FSigningOptions;
        protected int FCMSSigningOptions;

        /// <summary>
        /// Creates all owned helpers and sets the defaults. The validator's events are subscribed
        /// to this object's forwarders so that certificates, CRLs, OCSP responses, TLS checks and
        /// timestamp requests raised during validation reach the owner.
        /// </summary>
        public ElASiCSigner(object Owner, object Context) : base(Owner, Context)
        {
            if (Owner is TElASiCSignerOwner)
                FOwner = (TElASiCSignerOwner)Owner;
            FFSAdapter = new SBDiskFSAdapter.TElDiskFileSystemAdapter();
            FSourceFiles = new SBStringList.TElStringList();
            FInputFile = "";
            FInputStream = null;
            FInputBytes = ComponentUtils.EmptyBytes();
            FOutputFile = "";
            FOutputStream = null;
            FOutputBytes = ComponentUtils.EmptyBytes();
            FTempPath = "";
            FProfile = "";
            FExtended = false;
            // With these defaults, Sign needs only a signing certificate and a source document to
            // produce a CAdES signature at BES level with SHA256.
            FSignatureType = (int)TSBASiCSignatureType.astCAdES;
            FLevel = (int)TSBASiCLevel.alBES;
            FSigningCertificate = null;
            FSigningChainInternal = new TElASiCCertificateChain();
            // The public chain starts as the owned internal chain, so SigningChain returns a
            // usable object before anything has been assigned.
            FSigningChain = FSigningChainInternal;
            FHashAlgorithm = "SHA256";
            FOID = "";
            FValidator = new TElExtendedCMSValidator();
            FValidator.OnStoreCertificate += new TSBStoreCertificateEvent(this.StoreCertificate);
            FValidator.OnStoreCRL += new TSBStoreCRLEvent(this.StoreCRL);
            FValidator.OnStoreOCSPResponse += new TSBStoreOCSPResponseEvent(this.StoreOCSPResponse);
            FValidator.OnTLSCertValidate += new TSBTLSCertValidateEvent(this.TLSCertValidate);
            FValidator.OnTimestampNeeded += new TSBTimestampNeededEvent(this.ValidateTimestampNeeded);
            FExternalCrypto = new TElASiCExternalCryptoClass();
            FInBuffer = new MemoryStream();
            FSignatureIndex = 0;
            ASyncState = null;
            ASyncFormat = false;
            ASyncSign = false;
            ASyncDocumentID = "";
            FRefHashAlgorithm = "";
            FRefMimeType = "";
            FXmlRefID = "";
            FUseUTF8Filenames = true;
            FGenerateMetaInfEntry = true;
            FASiCOptions = 0;
            FSigningOptions = 0;
            FCMSSigningOptions = 0;
            SBLibraryLoader.GetInstance().Initialize();
        }

        /// <summary>
        /// Frees every object the constructor created plus the signing certificate. FSigningChain
        /// is not freed on its own because it refers to FSigningChainInternal or is null.
        /// Caller-supplied input and output streams are not freed here.
        /// </summary>
        public override void Destroy()
        {
            FreeAndNil(ref FFSAdapter);
            FreeAndNil(ref FSourceFiles);
            FreeAndNil(ref FSigningCertificate);
            FreeAndNil(ref FSigningChainInternal);
            FreeAndNil(ref FExternalCrypto);
            FreeAndNil(ref FValidator);
            FreeAndNil(ref FInBuffer);
            base.Destroy();
        }

        /// <summary>
        /// Adapts ComponentUtils.FreeAndNil, which works on an object reference, to typed fields
        /// and locals. The value is placed in an object local, freed and cleared there, and the
        /// cleared result is cast back into the caller's variable.
        /// </summary>
        private static void FreeAndNil<T>(ref T Obj) where T : class
        {
            object obj = Obj;
            ComponentUtils.FreeAndNil(ref obj);
            Obj = (T)obj;
        }

        /// <summary>
        /// Length that treats null like empty. The input and source checks depend on this so that
        /// unset and empty arrays and strings behave the same.
        /// </summary>
        private static int GetLength(byte[] Value)
        {
            return Value != null ? Value.Length : 0;
        }

        private static int GetLength(string Value)
        {
            return Value != null ? Value.Length : 0;
        }

        /// <summary>
        /// Case-insensitive search of CmsOptionNames. For example, "cmsoptinsertsigningtime"
        /// matches entry 1 and returns 1 &lt;&lt; 1 = 2. Any name not in the array returns 0, which
        /// the config methods read as "not a CMS option".
        /// </summary>
        private static int GetCmsOptionMask(string Name)
        {
            for (int i = 0; i < CmsOptionNames.Length; i++)
            {
                if (SBStrUtils.__Global.StringEquals(Name, CmsOptionNames[i], true))
                    return 1 << i;
            }
            return 0;
        }

        /// <summary>
        /// Gives each operation a fresh container. The container carries the current file-name,
        /// META-INF and option settings, and routes XAdES preparation and CAdES signature creation
        /// back into this object. The caller owns the returned container and must free it. The
        /// validator is also taken through a prepare and close pair here.
        /// </summary>
        protected SBASiCContainer.TElASiCContainer CreateManagedComp()
        {
            var result = new SBASiCContainer.TElASiCContainer((SBBaseClasses.TSBComponentBase)null)
            {
                UseUTF8Filenames = this.FUseUTF8Filenames,
                GenerateMetaInfEntry = this.FGenerateMetaInfEntry,
                ASiCOptions = this.FASiCOptions
            };
            result.OnPrepareXAdESSignature += new SBASiCContainer.TSBASiCXAdESPrepareSignatureEvent(this.BeforeXAdESSignature);
            // Every CAdES signature the container builds goes through the CAdES AsyncCallback
            // overload, in synchronous runs as well as asynchronous ones. That callback is the
            // place where the CAdES level is applied.
            result.OnExternalCAdESSign += new SBASiCContainer.TSBASiCCAdESExternalSignEvent(this.AsyncCallback);
            FValidator.PrepareValidator();
            FValidator.CloseValidator();
            return result;
        }
        
        /// <summary>
        /// Prepares a CAdES processor, both when a signature is created and when one is upgraded.
        /// It copies chain, offline and grace settings from the validator, sets trusted
        /// certificates, and wires validation and before-sign events back into this object. With
        /// AsyncMode, it switches the processor to remote signing so that SignInitiateCAdES
        /// supplies the signature value.
        /// </summary>
        protected void TuneBESSignatureProcessor(SBCAdES.TElCAdESSignatureProcessor Sender, bool AsyncMode)
        {
            // Any non-zero RevocationCheck value turns revocation checking on; the processor is
            // given no finer setting.
            Sender.PerformRevocationCheck = this.RevocationCheck != 0;
            Sender.ForceCompleteChainValidation = this.FValidator.ForceCompleteChainValidation;
            Sender.IgnoreChainValidationErrors = this.FValidator.IgnoreChainValidationErrors;
            Sender.OfflineMode = this.FValidator.OfflineMode;
            Sender.GracePeriod = this.FValidator.GracePeriod;
        
            // Three states for the V2 signing-certificate flag: forced on, forced off, or, when
            // the bit is in neither mask, the processor's existing value is left untouched.
            if ((this.FSigningOptions & CmsOptForceSigningCertificateV2Usage) == CmsOptForceSigningCertificateV2Usage)
            {
                Sender.ForceSigningCertificateV2 = true;
            }
            else if ((this.FCMSSigningOptions & CmsOptForceSigningCertificateV2Usage) == CmsOptForceSigningCertificateV2Usage)
            {
                Sender.ForceSigningCertificateV2 = false;
            }
        
            FValidator.PrepareValidator();
            FValidator.CloseValidator();
            Sender.TrustedCertificates = FValidator.NativeTrustedCertificates;
        
            Sender.OnCertValidatorPrepared += new SBCAdES.TSBCAdESCertValidatorPreparedEvent(this.CertValidatorPrepared);
            Sender.OnCertValidatorFinished += new SBCAdES.TSBCAdESCertValidatorFinishedEvent(this.CertValidatorFinished);
            Sender.OnBeforeSign += new SBCAdES.TSBCAdESBeforeSignEvent(this.BeforeSign);
        
            // Only the PKCS7 and PKCS1 external methods are accepted. Any other method raises
            // before the remote-sign handler is attached.
            if (AsyncMode)
            {
                if (this.ExternalCrypto.Method == ((int)TSBASiCExternalSignMethod.esmPKCS7))
                {
                    Sender.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstCMS;
                }
                else if (this.ExternalCrypto.Method == ((int)TSBASiCExternalSignMethod.esmPKCS1))
                {
                    Sender.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
                }
                else
                {
                    ComponentUtils.RaiseError(0x100002, "Unsupported async sign method");
                }
        
                // With ExternalHashCalculation on, the data handed to the remote handler is not
                // yet a hash. SignExternalCAdES reports this to the owner as InputIsHash=0.
                Sender.RemoteSigningParams.ExternalHashCalculation = this.FExternalCrypto.ExternalHashCalculation;
                Sender.OnRemoteSign += new SBCAdES.TSBCAdESRemoteSignEvent(this.SignInitiateCAdES);
                Sender.RemoteSigningMode = true;
            }
        }
        
        /// <summary>
        /// Turns FSourceFiles into a new list of existing file paths, which the caller must free.
        /// Entries containing * or ? are split at the last path separator and enumerated through
        /// the adapter, keeping plain files only; every other entry must exist on disk. An
        /// in-memory source is added at the end as an empty-string placeholder. With SkipEmptyCheck
        /// false, an empty outcome raises.
        /// </summary>
        protected SBStringList.TElStringList GetSourceFiles(bool SkipEmptyCheck)
        {
            // This check catches a call with no sources at all. The matching check at the end
            // catches wildcards that matched no files.
            if ((!(SkipEmptyCheck)) && (FSourceFiles.Count == 0) && (GetLength(FSourceBytes) == 0))
                ComponentUtils.RaiseError(0x100002, "No source data files");
        
            SBStringList.TElStringList fileNames = new SBStringList.TElStringList();
        
            int fileCount = FSourceFiles.Count;
            for (int i = 0; i <= fileCount - 1; i++)
            {
                // Wildcard or a path
                string fileName = this.FSourceFiles[i];
                if ((SBStrUtils.__Global.StringIndexOf(fileName, '*') >= 0)
                    || (SBStrUtils.__Global.StringIndexOf(fileName, '?') >= 0))
                {
                    int fNamePos = SBStrUtils.__Global.StringLastIndexOf(fileName, FFSAdapter.PathSeparator);
                    string path;
                    string fNameSpec;
                    if (fNamePos >= 0)
                    {
                        path = SBStrUtils.__Global.StringSubstring(fileName, 0, fNamePos + 1);
                        fNameSpec = SBStrUtils.__Global.StringSubstring(fileName, fNamePos + 1);
                    }
                    else
                    {
                        path = "";
                        fNameSpec = fileName;
                    }

                    SBCustomFSAdapter.TElVFSEntryInformationList entryInfo = null;
                    try
                    {
                        int ret = FFSAdapter.EnumDirectoryEntries(path, fNameSpec, false, out entryInfo);
                        // On failure the partly built list is freed before raising, because it is
                        // never returned to the caller.
                        if (ret != 0)
                        {
                            FreeAndNil(ref fileNames);
                            ComponentUtils.RaiseError(ret, "Failed to enumerate directory");
                        }

                        int filesCount = entryInfo.Count;
                        for (int j = 0; j <= filesCount - 1; j++)
                        {
                            if (entryInfo[j].FileType == SBFileUtils.TSBFileType.ftFile)
                            {
                                fileNames.Add(entryInfo[j].FullName);
                            }
                        }
                    }
                    finally
                    {
                        FreeAndNil(ref entryInfo);
                    }
                }
                else if (System.IO.File.Exists(fileName))
                {
                    fileNames.Add(fileName);
                }
                else
                {
                    // A single missing plain path aborts the whole list, with the same
                    // free-before-raise rule as the enumeration failure.
                    FreeAndNil(ref fileNames);
                    ComponentUtils.RaiseError(0x1000005, "The input file does not exist");
                }
            }

            // The empty string is a marker rather than a path. When DoSign's add loop meets it, it
            // adds FSourceBytes under FSourceName.
            if ((GetLength(FSourceBytes) > 0) && (GetLength(FSourceName) > 0))
            {
                fileNames.Add("");
            }
            
            // Reached when every wildcard matched nothing and there is no in-memory source.
            if ((!(SkipEmptyCheck)) && (fileNames.Count == 0))
            {
                FreeAndNil(ref fileNames);
                ComponentUtils.RaiseError(0x100002, "No source data files");
            }
            
            return fileNames;
        }
        
        /// <summary>
        /// Checks the input and output settings and opens the existing container into Container. A
        /// file name wins over everything else; without one, non-empty InputBytes win over
        /// InputStream. OutputBytes is emptied before opening, so a failed run does not leave the
        /// result of an earlier run behind.
        /// </summary>
        protected void BeforeOperation(SBASiCContainer.TElASiCContainer Container)
        {
            // Unlike DoSign, this method requires some input, because Timestamp, Upgrade and
            // SignAsyncEnd can only work on an existing container.
            if ((ComponentUtils.IsEmptyString(FInputFile)) && (FInputStream == null) && (GetLength(FInputBytes) == 0))
                ComponentUtils.RaiseError(0x100002, "Neither input filename nor an input stream have been provided");

            // Bytes and a stream together are not rejected here; in that case the bytes are used.
            if ((((!SBStrUtils.__Global.StringIsEmpty(FInputFile))) && (FInputStream != null)))
                ComponentUtils.RaiseError(0x100002, "Either input filename or input stream should be specified, but not both");

            if ((((!SBStrUtils.__Global.StringIsEmpty(FInputFile))) && (!System.IO.File.Exists(FInputFile))))
                ComponentUtils.RaiseError(0x1000005, "The input file does not exist");

            if ((((!SBStrUtils.__Global.StringIsEmpty(FOutputFile))) && (FOutputStream != null)))
                ComponentUtils.RaiseError(0x100002, "Either output filename or output stream should be specified, but not both");

            // An existing output file is never overwritten. These checks repeat DoSign's because
            // Timestamp, Upgrade and SignAsyncEnd reach this method without going through DoSign.
            if ((((!SBStrUtils.__Global.StringIsEmpty(FOutputFile))) && (System.IO.File.Exists(FOutputFile))))
                ComponentUtils.RaiseError(0x1000006, "The output file with this name already exists");

            this.FOutputBytes = ComponentUtils.SetLength(this.FOutputBytes, 0);

            try
            {
                if (SBStrUtils.__Global.StringIsEmpty(FInputFile))
                {
                    if (GetLength(FInputBytes) > 0)
                    {
                        // The buffer is truncated first so that a longer earlier input leaves no
                        // trailing bytes, and it is rewound so that Open reads from the start.
                        FInBuffer.SetLength(0);
                        FInBuffer.Write(FInputBytes, 0, GetLength(FInputBytes));
                        FInBuffer.Position = 0;
                        Container.Open(FInBuffer);
                    }
                    else
                    {
                        Container.Open(FInputStream);
                    }
                }
                else
                {
                    // The second argument is true when the input and output names differ. When
                    // they are equal, AfterOperation later calls the parameterless Compress.
                    Container.Open(FInputFile, !SBStrUtils.__Global.StringEquals(FInputFile, FOutputFile));
                }
            }
            catch (Exception E)
            {
                // Any failure while opening, including a malformed archive, is re-raised through
                // SBHelper with the load message.
                SBHelper.RaiseFromException(E, "Failed to load the ASiC container");
            }
        }
        
        /// <summary>
        /// Writes Container to one output. With neither an output file nor a stream, the bytes go
        /// through a temporary memory stream into OutputBytes. Otherwise it writes to the caller's
        /// OutputStream, to a new OutputFile, or back to the opened file when the input and output
        /// names are equal.
        /// </summary>
        protected void AfterOperation(SBASiCContainer.TElASiCContainer Container)
        {
            try
            {
                if (SBStrUtils.__Global.StringIsEmpty(FOutputFile))
                {
                    if (FOutputStream == null)
                    {
                        // The temporary stream is freed even when compression fails, in which case
                        // OutputBytes stays empty.
                        MemoryStream ms = new MemoryStream();
                        try
                        {
                            Container.Compress(ms);
                            FOutputBytes = SBHelper.StreamToBytes(ms);
                        }
                        finally
                        {
                            FreeAndNil(ref ms);
                        }
                    }
                    else
                    {
                        Container.Compress(FOutputStream);
                    }
                }
                else
                {
                    if (SBStrUtils.__Global.StringEquals(FInputFile, FOutputFile))
                    {
                        Container.Compress();
                    }
                    else
                    {
                        Container.Compress(FOutputFile);
                    }
                }
            }
            catch (Exception E)
            {
                SBHelper.RaiseFromException(E, "Failed to compress the ASiC container");
            }
        }
        
        /// <summary>
        /// Shared body of Sign, SignExternal and SignAsyncBegin. It validates type, level and I/O,
        /// then builds or opens a container and adds the source documents. It adds one signature of
        /// the chosen type, with a manifest in extended form, runs the hook and writes the result.
        /// The container, the certificate storage and the source list are all freed on every path.
        /// </summary>
        protected void DoSign(bool AsyncSign, bool AsyncFormat)
        {
            // Stored before anything else because the container callbacks that run during signing
            // read these fields rather than the parameters.
            this.ASyncFormat = AsyncFormat;
            this.ASyncSign = AsyncSign;
            if (FSignatureType == ((int)TSBASiCSignatureType.astUnknown))
                ComponentUtils.RaiseError(0x100002, "The signature type is not set");

            // A timestamp-only container needs no level, so alUnknown is allowed for that type
            // only.
            if ((FLevel == ((int)TSBASiCLevel.alUnknown)) && (FSignatureType != ((int)TSBASiCSignatureType.astTimestamp)))
                ComponentUtils.RaiseError(0x100002, "The level is not set");

            // Two combinations are rejected: CAdES at level A, and XAdES at any Baseline level.
            // Other unsupported levels surface later, in the signature creation code.
            if (((FSignatureType == ((int)TSBASiCSignatureType.astCAdES)) && (FLevel == ((int)TSBASiCLevel.alA)))
                || ((FSignatureType == ((int)TSBASiCSignatureType.astXAdES))
                    && ((FLevel == ((int)TSBASiCLevel.alBaselineB)) || (FLevel == ((int)TSBASiCLevel.alBaselineT))
                        || (FLevel == ((int)TSBASiCLevel.alBaselineLT)) || (FLevel == ((int)TSBASiCLevel.alBaselineLTA)))))
                ComponentUtils.RaiseError(0x100002, "The selected level cannot be used with the signature type");

            // Timestamps cannot be produced externally or asynchronously.
            if ((((AsyncSign) || (AsyncFormat))) && (FSignatureType == ((int)TSBASiCSignatureType.astTimestamp)))
                ComponentUtils.RaiseError(0x100002, "The operation is not supported for this signature type");

            if ((((!SBStrUtils.__Global.StringIsEmpty(FInputFile))) && (FInputStream != null)))
                ComponentUtils.RaiseError(0x100002, "Either input filename or input stream should be specified, but not both");

            if ((((!SBStrUtils.__Global.StringIsEmpty(FInputFile))) && (!System.IO.File.Exists(FInputFile))))
                ComponentUtils.RaiseError(0x1000005, "The input file does not exist");

            if ((((!SBStrUtils.__Global.StringIsEmpty(FOutputFile))) && (FOutputStream != null)))
                ComponentUtils.RaiseError(0x100002, "Either output filename or output stream should be specified, but not both");

            if ((((!SBStrUtils.__Global.StringIsEmpty(FOutputFile))) && (System.IO.File.Exists(FOutputFile))))
                ComponentUtils.RaiseError(0x1000006, "The output file with this name already exists");

            // A private key is needed only for local signing. External and async modes obtain the
            // signature value elsewhere, and a timestamp needs no certificate.
            if ((((!AsyncFormat) && (!AsyncSign))) && (FSignatureType != ((int)TSBASiCSignatureType.astTimestamp)))
            {
                if ((FSigningCertificate == null) || (FSigningCertificate.NativeCertificate == null))
                    ComponentUtils.RaiseError(0x100002, "Certificate is required");

                if (FSigningCertificate.NativeCertificate.PrivateKeyExists == false)
                    ComponentUtils.RaiseError(0x100005, "The certificate does not have an associated private key");
            }

            // When an existing container is supplied, an empty source list is allowed, because the
            // new signature can cover documents already inside the container.
            bool skipEmptyCheck = (!SBStrUtils.__Global.StringIsEmpty(FInputFile)) || (FInputStream != null) || (GetLength(FInputBytes) > 0);
            SBStringList.TElStringList sourceFiles = GetSourceFiles(skipEmptyCheck);
            try
            {
                SBASiCContainer.TElASiCContainer nativeContainer = CreateManagedComp();
                if (AsyncFormat)
                {
                    nativeContainer.OnExternalXAdESSign += new SBASiCContainer.TSBASiCXAdESExternalSignEvent(this.AsyncCallback);
                }

                SBCustomCertStorage.TElMemoryCertStorage storage = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.Component)null);
                try
                {
                    try
                    {
                        // No input at all means a new container. Extended form is used when
                        // Extended is set; otherwise simple form is used, which takes exactly one
                        // document.
                        if ((SBStrUtils.__Global.StringIsEmpty(FInputFile)) && (FInputStream == null) && (GetLength(FInputBytes) == 0))
                        {
                            nativeContainer.CreateContainer();
                            if (FExtended)
                            {
                                nativeContainer.SignatureForm = SBASiCContainer.TSBASiCSignatureForm.asfExtended;
                            }
                            else
                            {
                                nativeContainer.SignatureForm = SBASiCContainer.TSBASiCSignatureForm.asfSimple;
                                // For example, two resolved files, or one file plus an in-memory
                                // source, give Count 2 and fail here.
                                if (sourceFiles.Count > 1)
                                {
                                    ComponentUtils.RaiseError(0x100002, "ASiC-S can only be used with a single input document");
                                }
                            }
                        }
                        else
                        {
                            BeforeOperation(nativeContainer);
                            // An opened simple-form container cannot take another document, so any
                            // source at all raises. With no sources, the new signature is simply
                            // added over the existing content.
                            if ((nativeContainer.SignatureForm == SBASiCContainer.TSBASiCSignatureForm.asfSimple) && (sourceFiles.Count > 0))
                            {
                                ComponentUtils.RaiseError(0x100002, "ASiC-S can only be used with a single input document");
                            }
                        }

                        int fileCount = sourceFiles.Count;
                        // Empty entries are the in-memory placeholder added by GetSourceFiles.
                        // Non-empty entries are resolved paths that are added as files.
                        for (int i = 0; i <= fileCount - 1; i++)
                        {
                            if (!SBStrUtils.__Global.StringIsEmpty(sourceFiles[i]))
                                nativeContainer.Add(sourceFiles[i]);
                            else if ((GetLength(FSourceBytes) > 0) && (GetLength(FSourceName) > 0))
                                nativeContainer.Add(FSourceBytes, 0, GetLength(FSourceBytes), FSourceName);
                        }

                        // Chain certificates are placed in a temporary memory storage. The storage
                        // is passed to the new signature and freed in the finally block below.
                        CertChainUtils.CopyToStorage(FSigningChainInternal, storage, true);
                        // An empty RefHashAlgorithm reuses the signature hash for manifest and
                        // reference digests. For example, HashAlgorithm "SHA256" with no
                        // RefHashAlgorithm gives both the same value.
                        int hashAlg = SignerUtils.HashAlgorithmFromString(FHashAlgorithm);
                        int refHashAlg;
                        if (!ComponentUtils.IsEmptyString(FRefHashAlgorithm))
                            refHashAlg = SignerUtils.HashAlgorithmFromString(FRefHashAlgorithm);
                        else
                            refHashAlg = hashAlg;

                        if (FSignatureType == ((int)TSBASiCSignatureType.astCAdES))
                        {
                            // Only the signature entry and its digest algorithm are set here. The
                            // CMS content itself is built through the OnExternalCAdESSign callback
                            // wired in CreateManagedComp.
                            SBASiCContainer.TElASiCCAdESSignature sig = nativeContainer.AddCAdESSignature();
                            int idx = sig.AddSignatureEntry(FSigningCertificate.NativeCertificate, storage);
                            sig.CMSMessage[idx].DigestAlgorithm = hashAlg;
                            if (FExtended)
                            {
                                // Extended form adds a manifest that references every directory
                                // entry whose FileName is neither "mimetype" nor "META-INF", and
                                // binds the manifest to the new signature. The owner is notified
                                // with AddReference before each reference is added.
                                SBASiCContainer.TElASiCManifest manifest = nativeContainer.AddManifest(SBASiCContainer.TSBASiCSignatureType.astCAdES);
                                manifest.HashAlgorithm = refHashAlg;
                                int entryCount = nativeContainer.Directory.EntriesCount;
                                for (int i = 0; i <= entryCount - 1; i++)
                                {
                                    SBArcZip.TElZipArchiveDirectoryEntry entry = nativeContainer.Directory[i];
                                    if ((((!SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype"))) && (!SBStrUtils.__Global.StringEquals(entry.FileName, "META-INF"))))
                                    {
                                        if (FOwner != null)
                                        {
                                            FOwner.FireNotification("AddReference", entry.Path);
                                        }
                                        manifest.AddReference(entry, FRefMimeType);
                                    }
                                }
                                manifest.Signature = sig;
                            }
                        }
                        else if (FSignatureType == ((int)TSBASiCSignatureType.astXAdES))
                        {
                            // The XAdES signature method URI is chosen from the certificate and
                            // the signature hash, while reference digests use refHashAlg.
                            SBASiCContainer.TElASiCXAdESSignature sig = nativeContainer.AddXAdESSignature(FSigningCertificate.NativeCertificate,
                                storage, XAdESUtils.GetSignatureMethodURI(FSigningCertificate.NativeCertificate, hashAlg, false), refHashAlg);
                            // The entry just added is the last one. In extended form, each
                            // document is also added to this entry's references, so the XML
                            // signature covers the same files as the manifest.
                            SBASiCContainer.TElASiCXAdESSignatureEntry element = sig[sig.SignatureEntryCount - 1];
                            if (FExtended)
                            {
                                SBASiCContainer.TElASiCManifest manifest = nativeContainer.AddManifest(SBASiCContainer.TSBASiCSignatureType.astXAdES);
                                manifest.HashAlgorithm = refHashAlg;
                                int entryCount = nativeContainer.Directory.EntriesCount;
                                for (int i = 0; i <= entryCount - 1; i++)
                                {
                                    SBArcZip.TElZipArchiveDirectoryEntry entry = nativeContainer.Directory[i];
                                    if ((((!SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype"))) && (!SBStrUtils.__Global.StringEquals(entry.FileName, "META-INF"))))
                                    {
                                        if (FOwner != null)
                                        {
                                            FOwner.FireNotification("AddReference", entry.Path);
                                        }
                                        manifest.AddReference(entry, FRefMimeType);
                                        element.AddReference(entry);
                                    }
                                }
                                manifest.Signature = sig;
                            }
                        }
                        else if ((FSignatureType == ((int)TSBASiCSignatureType.astTimestamp)) && (!SBStrUtils.__Global.StringIsEmpty(FValidator.TimestampServer)))
                        {
                            // ConfirmTimestamping is called before TSPClient is read, the same
                            // order used wherever this class needs a TSP client.
                            FValidator.ConfirmTimestamping();
                            SBASiCContainer.TElASiCTimestamp sig = nativeContainer.AddTimestamp(FValidator.TSPClient);
                            if (FExtended)
                            {
                                SBASiCContainer.TElASiCManifest manifest = nativeContainer.AddManifest();
                                manifest.HashAlgorithm = refHashAlg;
                                int entryCount = nativeContainer.Directory.EntriesCount;
                                for (int i = 0; i <= entryCount - 1; i++)
                                {
                                    SBArcZip.TElZipArchiveDirectoryEntry entry = nativeContainer.Directory[i];
                                    if ((((!SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype"))) && (!SBStrUtils.__Global.StringEquals(entry.FileName, "META-INF"))))
                                    {
                                        if (FOwner != null)
                                        {
                                            FOwner.FireNotification("AddReference", entry.Path);
                                        }
                                        manifest.AddReference(entry, FRefMimeType);
                                    }
                                }
                                manifest.Signature = sig;
                            }
                        }

                        // The hook receives the filled container just before AfterOperation writes
                        // it out. Close follows only after a successful write.
                        ExecuteHook(0, "ASiCSigner.BeforeSign.ASiCContainer", nativeContainer);
                        AfterOperation(nativeContainer);
                        nativeContainer.Close();
                    }
                    catch (ESBComponentError)
                    {
                        // Component errors pass through unchanged; the next clause wraps every
                        // other exception so that callers see a single error type.
                        throw;
                    }
                    catch (Exception ex)
                    {
                        SBHelper.RaiseFromException(ex);
                    }
                }
                finally
                {
                    // Cleanup order is storage, then validator post-processing, then the
                    // container. PostValidation runs even when signing or writing failed.
                    FreeAndNil(ref storage);
                    this.FValidator.PostValidation();
                    FreeAndNil(ref nativeContainer);
                }
            }
            finally
            {
                FreeAndNil(ref sourceFiles);
            }
        }
        
        /// <summary>
        /// Applies all 18 option bits to Signature. It is called from the BeforeSign handler that
        /// TuneBESSignatureProcessor attaches to each CAdES processor. Bits set in neither mask
        /// keep whatever value the signature already had.
        /// </summary>
        protected void FillCMSSignatureOptions(SBCMS.TElCMSSignature Signature)
        {
            if (Signature == null)
                return;
            for (int i = 0; i < CmsOptionNames.Length; i++)
            {
                ApplySigningOption(Signature, 1 << i);
            }
        }

        /// <summary>
        /// For example, with FSigningOptions = 2 and FCMSSigningOptions = 4, mask 2 sets bit 1 on
        /// the signature, mask 4 clears bit 2, and mask 1 leaves bit 0 as it was.
        /// </summary>
        private void ApplySigningOption(SBCMS.TElCMSSignature Signature, int SettingMask)
        {
            if ((this.FSigningOptions & SettingMask) == SettingMask)
                Signature.SigningOptions = Signature.SigningOptions | SettingMask;
            else if ((this.FCMSSigningOptions & SettingMask) == SettingMask)
                Signature.SigningOptions = Signature.SigningOptions & ~SettingMask;
        }

        /// <summary>
        /// Reports only the forced-on state. A forced-off bit and a bit in neither mask both read
        /// as false, so GetConfigValue cannot tell them apart.
        /// </summary>
        protected bool GetSigningOptionValue(int SettingMask)
        {
            if ((this.FSigningOptions & SettingMask) == SettingMask)
                return true;
            if ((this.FCMSSigningOptions & SettingMask) == SettingMask)
                return false;
            return false;
        }

        /// <summary>
        /// Setting a bit in one mask always clears it in the other, so no option is forced on and
        /// off at once. Once a value has been set, this method cannot return an option to the unset
        /// state.
        /// </summary>
        protected void SetSigningOptionValue(int SettingMask, bool Value)
        {
            if (Value == true)
            {
                this.FSigningOptions |= SettingMask;
                this.FCMSSigningOptions &= ~SettingMask;
            }
            else
            {
                this.FCMSSigningOptions |= SettingMask;
                this.FSigningOptions &= ~SettingMask;
            }
        }
        
        /// <summary>
        /// Forwarders from FValidator's events to the owner. Without an owner the encoded data is
        /// dropped.
        /// </summary>
        protected void StoreCertificate(byte[] CertificateEncoded, string[] CertificateTypes)
        {
            if (FOwner != null)
                FOwner.FireStoreCertificate(CertificateEncoded, CertificateTypes);
        }

        protected void StoreCRL(byte[] CRLEncoded, string[] CertificateTypes)
        {
            if (FOwner != null)
                FOwner.FireStoreCRL(CRLEncoded, CertificateTypes);
        }

        protected void StoreOCSPResponse(byte[] OCSPResponseEncoded, string[] CertificateTypes)
        {
            if (FOwner != null)
                FOwner.FireStoreOCSPResponse(OCSPResponseEncoded, CertificateTypes);
        }

        /// <summary>
        /// Validate is passed through as the same array, so a handler's change to its element is
        /// seen by the caller that raised the event.
        /// </summary>
        protected void TLSCertValidate(string Sender, string ServerName, bool[] Validate)
        {
            if (FOwner != null)
                FOwner.FireTLSCertValidate(Sender, ServerName, Validate);
        }
        
        /// <summary>
        /// Tells the owner a timestamp is being requested. For a XAdES validator client, it also
        /// copies this validator's TimestampResponse setting into that client. Without an owner
        /// neither step happens.
        /// </summary>
        protected void ValidateTimestampNeeded(TElCustomValidator Client, string Reason)
        {
            if (FOwner != null)
            {
                FOwner.FireNotification("TimestampRequest", Reason);
                if (Client is TElXAdESValidatorClass)
                {
                    (Client as TElXAdESValidatorClass).SetSetting("TimestampResponse", FValidator.GetSetting("TimestampResponse"));
                }
            }
        }

        /// <summary>
        /// Sends the hash to the owner's OnExternalSign handler for an XAdES signature and returns
        /// the signature bytes. A missing owner yields an empty array, and any exception is passed
        /// on to the caller.
        /// </summary>
        protected byte[] SignExternal(SBXMLSig.TElXMLSigner Sender, byte[] hashValue)
        {
            if (FOwner == null)
            {
                return ComponentUtils.EmptyBytes();
            }

            try
            {
                // Options form a semicolon-separated list for the owner. For example,
                // "InputIsHash=1;Scheme=PKCS1" is sent for a PKCS1 remote signature over a ready
                // hash, and RSA-PSS adds ";Scheme=PSS" followed by the salt and trailer options.
                string options = "";
                string digestAlgorithm = "";
                // A null Sender leaves the digest algorithm and options empty, so the owner
                // receives only the data.
                if (Sender != null)
                {
                    digestAlgorithm = this.FHashAlgorithm;
                    // InputIsHash is the inverse of ExternalHashCalculation: when hashing is left
                    // to the external side, the data is not yet a hash.
                    if ((Sender.RemoteSigningParams.ExternalHashCalculation) == true)
                    {
                        options = "InputIsHash=0";
                    }
                    else
                    {
                        options = "InputIsHash=1";
                    }

                    // A Scheme option is added only for PKCS1 remote signing. Any other remote
                    // type sends InputIsHash alone.
                    if (Sender.RemoteSigningParams.SignatureType == SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1)
                    {
                        if (SBXMLSec.__Global.IsRSAPSSSignatureMethod(Sender.SignatureMethod) == true)
                        {
                            options += ";Scheme=PSS";
                            SBX509.TElX509Certificate signingCert = null;
                            if (Sender.KeyData is SBXMLSec.TElXMLKeyInfoX509Data)
                            {
                                var x509Data = (Sender.KeyData as SBXMLSec.TElXMLKeyInfoX509Data);
                                int certIdx;
                                // A CertificateIndex of zero or below falls back to the first
                                // certificate. An index beyond the storage leaves signingCert
                                // null, and null is still passed to GetSaltAndTrailerOptions.
                                if (Sender.RemoteSigningParams.CertificateIndex > 0)
                                    certIdx = Sender.RemoteSigningParams.CertificateIndex;
                                else
                                    certIdx = 0;
                                if (certIdx >= 0 && x509Data.CertStorage != null
                                    && x509Data.CertStorage.Count > certIdx)
                                {
                                    signingCert = x509Data.CertStorage[certIdx];
                                }
                            }
                            options += SignerUtils.GetSaltAndTrailerOptions(signingCert);
                        }
                        else
                        {
                            options += ";Scheme=PKCS1";
                        }
                    }
                }

                string data;
                // In the two DCAuth modes, the hash and options are wrapped into a serialised
                // multi-hash request, and the owner's reply is unwrapped the same way. Other modes
                // pass the hash through BytesToString and convert the reply back with
                // StringToBytes.
                if (this.FExternalCrypto.Mode == ((int)TSBASiCExternalCryptoMode.ecmDCAuth)
                    || this.FExternalCrypto.Mode == ((int)TSBASiCExternalCryptoMode.ecmDCAuthJSON))
                {
                    data = SignerUtils.SerializeMultiHash(this.FExternalCrypto,
                        "", digestAlgorithm, options, ComponentUtils.BytesToString(hashValue, 0, GetLength(hashValue)));
                }
                else
                {
                    data = ComponentUtils.BytesToString(hashValue, 0, GetLength(hashValue));
                }

                // The result comes back through a one-element string reference that the owner's
                // handler fills in.
                string[] dataToSignB64 = ComponentUtils.NewStringRef("");
                FOwner.FireExternalSign("", digestAlgorithm, options, data, dataToSignB64);

                if (this.FExternalCrypto.Mode == ((int)TSBASiCExternalCryptoMode.ecmDCAuth)
                    || this.FExternalCrypto.Mode == ((int)TSBASiCExternalCryptoMode.ecmDCAuthJSON))
                {
                    return ComponentUtils.StringToBytes(SignerUtils.DeserializeMultiHash(
                        this.FExternalCrypto, ComponentUtils.StringRefValue(dataToSignB64)));
                }
                else
                {
                    return ComponentUtils.StringToBytes(ComponentUtils.StringRefValue(dataToSignB64));
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// CAdES counterpart of SignExternal, reached through SignInitiateCAdES while a processor
        /// is in remote signing mode. Unlike the XAdES version, a Scheme option is always added
        /// when Sender is present. The DCAuth wrapping and the way the result is returned match
        /// SignExternal. A missing owner again yields an empty array.
        /// </summary>
        protected byte[] SignExternalCAdES(SBCAdES.TElCAdESSignatureProcessor Sender, byte[] hashValue)
        {
            if (FOwner == null)
            {
                return ComponentUtils.EmptyBytes();
            }

            try
            {
                string options = "";
                string digestAlgorithm = "";
                if (Sender != null)
                {
                    digestAlgorithm = this.FHashAlgorithm;
                    if ((Sender.RemoteSigningParams.ExternalHashCalculation) == true)
                    {
                        options = "InputIsHash=0";
                    }
                    else
                    {
                        options = "InputIsHash=1";
                    }
                    // The padding scheme follows the CMS signature's UsePSS flag. PSS salt and
                    // trailer options are taken from the stored signing certificate rather than
                    // from the processor.
                    if (Sender.Signature.UsePSS == true)
                    {
                        options += ";Scheme=PSS";
                        options += SignerUtils.GetSaltAndTrailerOptions(this.FSigningCertificate.NativeCertificate);
                    }
                    else
                    {
                        options += ";Scheme=PKCS1";
                    }
                }

                string data;
                if (this.FExternalCrypto.Mode == ((int)TSBASiCExternalCryptoMode.ecmDCAuth)
                    || this.FExternalCrypto.Mode == ((int)TSBASiCExternalCryptoMode.ecmDCAuthJSON))
                {
                    data = SignerUtils.SerializeMultiHash(this.FExternalCrypto, "", digestAlgorithm,
                        options, ComponentUtils.BytesToString(hashValue, 0, GetLength(hashValue)));
                }
                else
                {
                    data = ComponentUtils.BytesToString(hashValue, 0, GetLength(hashValue));
                }

                string[] dataToSignB64 = ComponentUtils.NewStringRef("");
                FOwner.FireExternalSign("", digestAlgorithm, options, data, dataToSignB64);

                if (this.FExternalCrypto.Mode == ((int)TSBASiCExternalCryptoMode.ecmDCAuth)
                    || this.FExternalCrypto.Mode == ((int)TSBASiCExternalCryptoMode.ecmDCAuthJSON))
                {
                    return ComponentUtils.StringToBytes(SignerUtils.DeserializeMultiHash(this.FExternalCrypto, ComponentUtils.StringRefValue(dataToSignB64)));
                }
                else
                {
                    return ComponentUtils.StringToBytes(ComponentUtils.StringRefValue(dataToSignB64));
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Container callback that prepares each XAdES signature. In async-sign mode it switches
        /// the XML signer to remote PKCS1 signing with SignInitiate as handler. It then reports
        /// every reference to the owner, optionally sets its ID, and runs the XMLSigner hook.
        /// Finally it loads level, version, certificate and chain into the validator, which
        /// configures the XAdES signer before the second hook sees it.
        /// </summary>
        protected void BeforeXAdESSignature(object Sender,
            SBXMLSig.TElXMLSigner XMLSigner, SBXMLAdESIntf.TElXAdESSigner XAdESSigner)
        {
            if (ASyncSign)
            {
                // Only PKCS1 is accepted for XAdES remote signing; PKCS7 is handled for CAdES
                // only.
                if (this.ExternalCrypto.Method == ((int)TSBASiCExternalSignMethod.esmPKCS1))
                {
                    XMLSigner.RemoteSigningParams.SignatureType = SBPublicKeyCrypto.TSBRemoteSignatureType.rstPKCS1;
                }
                else
                {
                    ComponentUtils.RaiseError(0x100002, "Unsupported async sign method");
                }
        
                XMLSigner.RemoteSigningParams.ExternalHashCalculation = this.FExternalCrypto.ExternalHashCalculation;
                XMLSigner.OnRemoteSign += new SBXMLSig.TSBXMLRemoteSignEvent(this.SignInitiate);
            }
        
            int refCount = XMLSigner.References.Count;
            for (int i = 0; i <= refCount - 1; i++)
            {
                if (FOwner != null)
                {
                    FOwner.FireNotification("AddXMLReference", XMLSigner.References.get_ReferenceDefault(i).URI);
                }
                // A non-empty XmlRefID is given to every reference, so with several references
                // they all carry the same ID.
                if (GetLength(FXmlRefID) > 0)
                {
                    XMLSigner.References.get_ReferenceDefault(i).ID = FXmlRefID;
                }
            }
        
            ExecuteHook(0, "CASiCSigner.BeforeSign.XMLSigner", XMLSigner);
            
            // The validator is prepared and given the level's XAdES form, the xav132 version, and
            // the signing certificate with the internal chain. It is then closed before it
            // configures the XAdES signer with the signature hash algorithm.
            FValidator.PrepareValidator();
            FValidator.XAdESForm = ASiCSignerEnumUtils.LevelToXAdESForm(FLevel);
            FValidator.XAdESVersion = (int)TSBASiCXAdESVersion.xav132;
            FValidator.AssignCertAndKey(FSigningCertificate, FSigningChainInternal);
            FValidator.CloseValidator();
            FValidator.ConfigureXAdESSigner(XAdESSigner, FHashAlgorithm);
            
            ExecuteHook(0, "CASiCSigner.BeforeSign.XAdESSigner", XAdESSigner);
        }
        
        /// <summary>
        /// Starts an asynchronous XAdES signature when the container raises OnExternalXAdESSign,
        /// which DoSign subscribes only in async-format mode. It builds DC parameters and a
        /// TElDCClientPSKRequestSignatureHandler from ExternalCrypto. The state returned by
        /// InitiateAsyncSign is kept in ASyncState for SignAsyncBegin to serialise. The parameters
        /// and handler are freed afterwards.
        /// </summary>
        protected void AsyncCallback(object Sender,
            SBXMLSig.TElXMLSigner XMLSigner, SBXMLAdESIntf.TElXAdESSigner XAdESSigner, SBXMLCore.TElXMLDOMElement SignatureElement)
        {
            //process the asycnhronous signature request by XMLSigner

            SBDCSec.TElDCClientPSKRequestSignatureHandler handler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
            SBDCSec.TElDCParameters dcParameters = new SBDCSec.TElDCParameters();

            try
            {
                SBDC.TSBDCAsyncSignMethod method;
                // Only PKCS1 is accepted here. The assignment after RaiseError keeps method
                // assigned on every path.
                if (this.FExternalCrypto.Method == ((int)TSBASiCExternalSignMethod.esmPKCS1))
                {
                    method = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
                }
                else
                {
                    ComponentUtils.RaiseError(0x100002, "Unsupported async sign method");
                    method = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
                }
                
                string nativeConfig = this.FExternalCrypto.NativeConfig;
                int dcValueLen;
                if (nativeConfig != null)
                    dcValueLen = nativeConfig.Length;
                else
                    dcValueLen = 0;
                // NativeConfig is added as a UTF-8 "neocps" parameter only when it is non-empty.
                if (dcValueLen > 0)
                {
                    dcParameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), 
                        SBStrUtils.__Global.StrToUTF8(this.FExternalCrypto.NativeConfig), 0);
                }
                
                // The key ID and secret from ExternalCrypto go to the request handler, and
                // requests are sent authenticated using the ExternalCrypto hash algorithm.
                handler.KeyID = this.FExternalCrypto.KeyID;
                handler.KeySecret = this.FExternalCrypto.KeySecret;
        
                dcParameters.AsyncSignMethod = method;
                // The request asks for the certificate chain, and the document ID comes from the
                // AsyncDocumentID config value.
                dcParameters.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
                dcParameters.SecurityParameters.SignatureHandler = handler;
                dcParameters.SecurityParameters.UseAuthenticatedRequests = true;
                dcParameters.SecurityParameters.HashAlgorithm = this.FExternalCrypto.HashAlgorithm;
                dcParameters.PublicKeyAlgorithm = this.FExternalCrypto.PublicKeyAlgorithm;
                dcParameters.DocumentID = this.ASyncDocumentID;
        
                XMLSigner.SignatureType = 4;
        
                // A local node variable is passed by ref because InitiateAsyncSign takes a
                // TElXMLDOMNode reference. Any node written back to it stays local to this method.
                SBXMLCore.TElXMLDOMNode signatureElementRef = SignatureElement;
                this.ASyncState = XMLSigner.InitiateAsyncSign(dcParameters,
                    ref signatureElementRef, SBStrUtils.__Global.StrToUTF8(FExternalCrypto.Data));
            }
            finally
            {
                FreeAndNil(ref dcParameters);
                FreeAndNil(ref handler);
            }
        }
        
        /// <summary>
        /// Builds the CMS content of each CAdES signature for the container, in both synchronous
        /// and asynchronous runs. A processor wrapping Signature is tuned, the claimed signing time
        /// and the content-type and policy OIDs are prepared, and the hooks run. The level then
        /// selects the Create method. In async-format mode, the resulting state goes to ASyncState;
        /// otherwise the signature is built in place.
        /// </summary>
        protected void AsyncCallback(object Sender, SBCMS.TElCMSSignature Signature,
            SBX509.TElX509Certificate Certificate, SBCustomCertStorage.TElCustomCertStorage CertStorage)
        {
            SBDCSec.TElDCClientPSKRequestSignatureHandler handler = null;
            SBDCSec.TElDCParameters dcParameters = null;
            SBCAdES.TElCAdESSignatureProcessor sigProcessor = new SBCAdES.TElCAdESSignatureProcessor(Signature);
            try
            {
                // In async-sign mode this puts the processor into remote signing, so the Create
                // calls below get the signature value through SignInitiateCAdES and the owner's
                // external-sign handler.
                TuneBESSignatureProcessor(sigProcessor, this.ASyncSign);
        
                // The validator's claimed signing time string becomes the CMS signing time.
                Signature.SigningTime = ComponentUtils.StringToDateTime(FValidator.ClaimedSigningTime);
        
                SBTSPClient.TElCustomTSPClient sigTSPClient;
                // Without a timestamp server the TSP client is null, and the T, C, X, XL and LTA
                // cases below receive null.
                if (!ComponentUtils.IsEmptyString(FValidator.TimestampServer))
                {
                    FValidator.ConfirmTimestamping();
                    sigTSPClient = FValidator.TSPClient;
                }
                else
                {
                    sigTSPClient = null;
                }

                ExecuteHook(0, "CASiCSigner.BeforeSign.SignatureProcessor", sigProcessor);
                ExecuteHook(0, "CASiCSigner.BeforeSign.CMSSignature", Signature);
        
                // An empty ContentType gives an empty OID array; any other value is converted by
                // StrToOID into OID bytes.
                byte[] oID;
                if (SBStrUtils.__Global.StringIsEmpty(FOID))
                {
                    oID = SBUtils.__Global.EmptyArray();
                }
                else
                {
                    oID = SBStrUtils.__Global.StrToOID(FOID);
                }
        
                // The policy OID follows the same empty-or-convert rule and is used only by the
                // EPES cases.
                byte[] policyID;
                if (SBStrUtils.__Global.StringIsEmpty(FValidator.SigPolicyID))
                {
                    policyID = SBUtils.__Global.EmptyArray();
                }
                else
                {
                    policyID = SBStrUtils.__Global.StrToOID(FValidator.SigPolicyID);
                }
        
                // Async-format mode only starts a signature, so only the BES, EPES, BaselineB,
                // ExtendedBES and ExtendedEPES levels are offered. Each of them gets the DC
                // parameters and the ExternalCrypto Data encoded as UTF-8.
                if (this.ASyncFormat)
                {
                    SBDC.TSBDCAsyncSignMethod method;
                    if (FExternalCrypto.Method == ((int)TSBASiCExternalSignMethod.esmPKCS7))
                    {
                        method = SBDC.TSBDCAsyncSignMethod.asmPKCS7;
                    }
                    else if (FExternalCrypto.Method == ((int)TSBASiCExternalSignMethod.esmPKCS1))
                    {
                        method = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
                    }
                    else
                    {
                        ComponentUtils.RaiseError(0x100002, "Unsupported async sign method");
                        method = SBDC.TSBDCAsyncSignMethod.asmPKCS1;
                    }
        
                    handler = new SBDCSec.TElDCClientPSKRequestSignatureHandler();
                    dcParameters = new SBDCSec.TElDCParameters();
        
                    string nativeConfig = this.FExternalCrypto.NativeConfig;
                    int dcValueLen;
                    if (nativeConfig != null)
                        dcValueLen = nativeConfig.Length;
                    else
                        dcValueLen = 0;
                    if (dcValueLen > 0)
                    {
                        dcParameters.Parameters.Add(SBStrUtils.__Global.StrToUTF8("neocps"), 
                            SBStrUtils.__Global.StrToUTF8(this.FExternalCrypto.NativeConfig), 0);
                    }
        
                    handler.KeyID = this.FExternalCrypto.KeyID;
                    handler.KeySecret = this.FExternalCrypto.KeySecret;
        
                    dcParameters.AsyncSignMethod = method;
                    dcParameters.RequestedCertificates = SBDC.TSBDCRequestedCertificatesOption.rcoChain;
                    dcParameters.SecurityParameters.SignatureHandler = handler;
                    dcParameters.SecurityParameters.UseAuthenticatedRequests = true;
                    dcParameters.SecurityParameters.HashAlgorithm = this.FExternalCrypto.HashAlgorithm;
                    dcParameters.PublicKeyAlgorithm = this.FExternalCrypto.PublicKeyAlgorithm;
                    dcParameters.DocumentID = this.ASyncDocumentID;
        
                    // this.Level reads the same FLevel field that the synchronous switch below
                    // uses.
                    switch (this.Level)
                    {
                        case (int)TSBASiCLevel.alBES:
                            ASyncState = sigProcessor.CreateBESAsync(Certificate, CertStorage, oID, dcParameters,
                                SBStrUtils.__Global.StrToUTF8(FExternalCrypto.Data));
                            break;
                        case (int)TSBASiCLevel.alEPES:
                            ASyncState = sigProcessor.CreateEPESAsync(Certificate, CertStorage, policyID,
                                    SignerUtils.HashAlgorithmFromString(FValidator.SigPolicyHashAlgorithm),
                                    FValidator.SigPolicyHash, FValidator.SigPolicyURI,
                                    FValidator.SigPolicyNoticeOrganization,
                                    FValidator.SigPolicyNoticeNumbersIntArr, FValidator.SigPolicyExplicitText,
                                    oID, dcParameters,
                                    SBStrUtils.__Global.StrToUTF8(FExternalCrypto.Data));
                            break;
                        case (int)TSBASiCLevel.alBaselineB:
                            ASyncState = sigProcessor.CreateBaselineBAsync(Certificate, CertStorage, oID, dcParameters,
                                SBStrUtils.__Global.StrToUTF8(FExternalCrypto.Data));
                            break;
                        case (int)TSBASiCLevel.alExtendedBES:
                            ASyncState = sigProcessor.CreateExtendedBESAsync(Certificate, CertStorage, oID, dcParameters,
                                SBStrUtils.__Global.StrToUTF8(FExternalCrypto.Data));
                            break;
                        case (int)TSBASiCLevel.alExtendedEPES:
                            ASyncState = sigProcessor.CreateExtendedEPESAsync(Certificate, CertStorage, policyID,
                                SignerUtils.HashAlgorithmFromString(FValidator.SigPolicyHashAlgorithm),
                                FValidator.SigPolicyHash, FValidator.SigPolicyURI,
                                FValidator.SigPolicyNoticeOrganization,
                                FValidator.SigPolicyNoticeNumbersIntArr, FValidator.SigPolicyExplicitText,
                                oID, dcParameters,
                                SBStrUtils.__Global.StrToUTF8(FExternalCrypto.Data));
                            break;
                        default:
                            // Any level without an async case, such as T or BaselineLTA, cannot be
                            // started asynchronously and raises here.
                            ComponentUtils.RaiseError(0x1B0000F, "Unsupported signature level");
                            break;
                    }
                }
                else
                {
                    // Synchronous creation covers the full level list. Every X and XL case passes
                    // the same TSP client twice. BaselineLTA takes neither a certificate storage
                    // nor an OID, and ExtendedA takes no OID.
                    switch (FLevel)
                    {
                        case (int)TSBASiCLevel.alBES:
                            sigProcessor.CreateBES(Certificate, CertStorage, oID);
                            break;
                        case (int)TSBASiCLevel.alEPES:
                            sigProcessor.CreateEPES(Certificate, CertStorage, oID,
                                policyID, SignerUtils.HashAlgorithmFromString(FValidator.SigPolicyHashAlgorithm),
                                FValidator.SigPolicyHash, FValidator.SigPolicyURI,
                                FValidator.SigPolicyNoticeOrganization,
                                FValidator.SigPolicyNoticeNumbersIntArr, FValidator.SigPolicyExplicitText);
                            break;
                        case (int)TSBASiCLevel.alT:
                            sigProcessor.CreateT(Certificate, CertStorage, oID, sigTSPClient);
                            break;
                        case (int)TSBASiCLevel.alC:
                            sigProcessor.CreateC(Certificate, CertStorage, oID, sigTSPClient, true);
                            break;
                        case (int)TSBASiCLevel.alXType1:
                            sigProcessor.CreateXType1(Certificate, CertStorage, oID, sigTSPClient, sigTSPClient);
                            break;
                        case (int)TSBASiCLevel.alXType2:
                            sigProcessor.CreateXType2(Certificate, CertStorage, oID, sigTSPClient, sigTSPClient);
                            break;
                        case (int)TSBASiCLevel.alXLType1:
                            sigProcessor.CreateXLType1(Certificate, CertStorage, oID, sigTSPClient, sigTSPClient);
                            break;
                        case (int)TSBASiCLevel.alXLType2:
                            sigProcessor.CreateXLType2(Certificate, CertStorage, oID, sigTSPClient, sigTSPClient);
                            break;

                        case (int)TSBASiCLevel.alBaselineB:
                            sigProcessor.CreateBaselineB(Certificate, CertStorage, oID);
                            break;
                        case (int)TSBASiCLevel.alBaselineT:
                            sigProcessor.CreateBaselineT(Certificate, CertStorage, oID, sigTSPClient);
                            break;
                        case (int)TSBASiCLevel.alBaselineLT:
                            sigProcessor.CreateBaselineLT(Certificate, CertStorage, oID, sigTSPClient);
                            break;
                        case (int)TSBASiCLevel.alBaselineLTA:
                            sigProcessor.CreateBaselineLTA(Certificate, sigTSPClient, sigTSPClient);
                            break;

                        case (int)TSBASiCLevel.alExtendedBES:
                            sigProcessor.CreateExtendedBES(Certificate, CertStorage, oID);
                            break;
                        case (int)TSBASiCLevel.alExtendedEPES:
                            sigProcessor.CreateExtendedEPES(Certificate, CertStorage, oID,
                                policyID, SignerUtils.HashAlgorithmFromString(FValidator.SigPolicyHashAlgorithm),
                                FValidator.SigPolicyHash, FValidator.SigPolicyURI,
                                FValidator.SigPolicyNoticeOrganization,
                                FValidator.SigPolicyNoticeNumbersIntArr, FValidator.SigPolicyExplicitText);
                            break;
                        case (int)TSBASiCLevel.alExtendedT:
                            sigProcessor.CreateExtendedT(Certificate, CertStorage, oID, sigTSPClient);
                            break;
                        case (int)TSBASiCLevel.alExtendedC:
                            sigProcessor.CreateExtendedC(Certificate, CertStorage, oID, sigTSPClient, true);
                            break;
                        case (int)TSBASiCLevel.alExtendedXType1:
                            sigProcessor.CreateExtendedXType1(Certificate, CertStorage, oID, sigTSPClient, sigTSPClient);
                            break;
                        case (int)TSBASiCLevel.alExtendedXType2:
                            sigProcessor.CreateExtendedXType2(Certificate, CertStorage, oID, sigTSPClient, sigTSPClient);
                            break;
                        case (int)TSBASiCLevel.alExtendedXLType1:
                            sigProcessor.CreateExtendedXLType1(Certificate, CertStorage, oID, sigTSPClient, sigTSPClient);
                            break;
                        case (int)TSBASiCLevel.alExtendedXLType2:
                            sigProcessor.CreateExtendedXLType2(Certificate, CertStorage, oID, sigTSPClient, sigTSPClient);
                            break;
                        case (int)TSBASiCLevel.alExtendedA:
                            sigProcessor.CreateExtendedA(Certificate, CertStorage, sigTSPClient, sigTSPClient);
                            break;
                        default:
                            // Any level with no case here raises, so a level added to TSBASiCLevel
                            // for CAdES also needs a case in this switch.
                            ComponentUtils.RaiseError(0x1000001, "Unsupported level");
                            break;
                    }
                }
            }
            finally
            {
                // All three objects are freed in both modes; in the synchronous path the handler
                // and parameters were never created.
                FreeAndNil(ref sigProcessor);
                FreeAndNil(ref dcParameters);
                FreeAndNil(ref handler);
            }
        }
        
        /// <summary>
        /// Gives each certificate validator that the CAdES processor prepares the settings held by
        /// FValidator, then lets the tuner adjust it.
        /// </summary>
        protected void CertValidatorPrepared(object Sender,
            ref SBCertValidator.TElX509CertificateValidator Validator, SBX509.TElX509Certificate Certificate)
        {
            this.FValidator.AssignValidatorParams(Validator);
            FValidator.CertValidatorTuner.ValidatorPrepared(Validator);
        }
        
        /// <summary>
        /// Records the result of each finished chain validation in FValidator. The log text is
        /// appended, while the result and details are overwritten, so ChainValidationResult
        /// reflects the validation that finished last.
        /// </summary>
        protected void CertValidatorFinished(object Sender,
            SBCertValidator.TElX509CertificateValidator Validator, SBX509.TElX509Certificate Certificate,
            SBX509.TSBCertificateValidity Result, int Details)
        {
            this.FValidator.ValidationLog += Validator.InternalLogger.Log.Text;
            this.FValidator.ChainValidationResult = SignerUtils.ValidityToInt(Result);
            FValidator.ChainValidationDetails = SignerUtils.ValidationDetailsToInt(Details);
            
            FValidator.CertValidatorTuner.ValidatorFinished(Validator);
        }

        /// <summary>
        /// Handler for the processor's before-sign event; the forced option bits are applied to the
        /// CMS signature at this point.
        /// </summary>
        protected void BeforeSign(object Sender, SBCMS.TElCMSSignature Signature,
            SBX509.TElX509Certificate Certificate, SBCustomCertStorage.TElCustomCertStorage CertStorage)
        {
            FillCMSSignatureOptions(Signature);
        }

        /// <summary>
        /// Remote-sign handler for the XML signer. A sender of another type becomes null and still
        /// reaches SignExternal, which then sends no algorithm or options. The returned bytes
        /// become the signature value.
        /// </summary>
        protected void SignInitiate(object Sender, byte[] hashId,
            ref byte[] hashedContent)
        {
            SBXMLSig.TElXMLSigner xmlSigner;
            if(Sender is SBXMLSig.TElXMLSigner)
                xmlSigner = (Sender as SBXMLSig.TElXMLSigner);
            else
                xmlSigner = null;
            hashedContent = SignExternal(xmlSigner, hashId);
        }

        /// <summary>
        /// Remote-sign handler for the CAdES processor, with the same null handling as
        /// SignInitiate. The result of SignExternalCAdES becomes the signature value.
        /// </summary>
        protected void SignInitiateCAdES(object Sender, byte[] hashId,
            ref byte[] hashedContent)
        {
            SBCAdES.TElCAdESSignatureProcessor sigProcessor;
            if(Sender is SBCAdES.TElCAdESSignatureProcessor)
                sigProcessor = (Sender as SBCAdES.TElCAdESSignatureProcessor);
            else
                sigProcessor = null;
            hashedContent = SignExternalCAdES(sigProcessor, hashId);
        }

        /// <summary>
        /// Lookup order is validator settings first, then the named fields, then CMS option bits,
        /// then the base class. A name the validator handles never reaches the later branches.
        /// PolicyUNNumbers is read from the validator's int array form rather than the string
        /// property, and ASiCOptions is converted to its string form before encoding.
        /// </summary>
        protected override string GetConfigValue(string Name)
        {
            string result;
            int optionMask = GetCmsOptionMask(Name);
            if (FValidator.HandlesSetting(Name))
                result = FValidator.GetSetting(Name);
            else if (SBStrUtils.__Global.StringEquals(Name, "PolicyUNOrganization", true))
                result = SignerClassInfo.Instance.EncodeValue(this.PolicyUNOrganization);
            else if (SBStrUtils.__Global.StringEquals(Name, "PolicyUNNumbers", true))
                result = SignerClassInfo.Instance.EncodeValue(FValidator.SigPolicyNoticeNumbersIntArr);
            else if (SBStrUtils.__Global.StringEquals(Name, "PolicyExplicitText", true))
                result = SignerClassInfo.Instance.EncodeValue(this.PolicyExplicitText);
            else if (SBStrUtils.__Global.StringEquals(Name, "IgnoreChainValidationErrors", true))
                result = SignerClassInfo.Instance.EncodeValue(this.IgnoreChainValidationErrors);
            else if (SBStrUtils.__Global.StringEquals(Name, "ContentType", true))
                result = SignerClassInfo.Instance.EncodeValue(this.ContentType);
            else if (SBStrUtils.__Global.StringEquals(Name, "UseUTF8Filenames", true))
                result = SignerClassInfo.Instance.EncodeValue(FUseUTF8Filenames);
            else if (SBStrUtils.__Global.StringEquals(Name, "GenerateMetaInfEntry", true))
                result = SignerClassInfo.Instance.EncodeValue(FGenerateMetaInfEntry);
            else if (SBStrUtils.__Global.StringEquals(Name, "ASiCOptions", true))
                result = SignerClassInfo.Instance.EncodeValue(ASiCSignerEnumUtils.ASiCOptionsToString(FASiCOptions));
            else if (SBStrUtils.__Global.StringEquals(Name, "TempPath", true))
                result = SignerClassInfo.Instance.EncodeValue(this.TempPath);
            else if (SBStrUtils.__Global.StringEquals(Name, "AsyncDocumentID", true))
                result = SignerClassInfo.Instance.EncodeValue(ASyncDocumentID);
            else if (SBStrUtils.__Global.StringEquals(Name, "RefMimeType", true))
                result = SignerClassInfo.Instance.EncodeValue(FRefMimeType);
            else if (SBStrUtils.__Global.StringEquals(Name, "RefHashAlgorithm", true))
                result = SignerClassInfo.Instance.EncodeValue(FRefHashAlgorithm);
            else if (SBStrUtils.__Global.StringEquals(Name, "XmlRefID", true))
                result = SignerClassInfo.Instance.EncodeValue(FXmlRefID);
            else if (optionMask != 0)
                result = SignerClassInfo.Instance.EncodeValue(GetSigningOptionValue(optionMask));
            else
                result = base.GetConfigValue(Name);
            return result;
        }

        /// <summary>
        /// Mirror of GetConfigValue, using the same lookup order and the same field for each name.
        /// An option bit decoded as false moves the option into the forced-off mask rather than
        /// making it unset again.
        /// </summary>
        protected override void SetConfigValue(string Name, string Value)
        {
            int optionMask = GetCmsOptionMask(Name);
            if (FValidator.HandlesSetting(Name))
                FValidator.SetSetting(Name, Value);
            else if (SBStrUtils.__Global.StringEquals(Name, "PolicyUNOrganization", true))
                this.PolicyUNOrganization = SignerClassInfo.Instance.DecodeString(Value);
            else if (SBStrUtils.__Global.StringEquals(Name, "PolicyUNNumbers", true))
                FValidator.SigPolicyNoticeNumbersIntArr = SignerClassInfo.Instance.DecodeValue(Value, new int[0]);
            else if (SBStrUtils.__Global.StringEquals(Name, "PolicyExplicitText", true))
                this.PolicyExplicitText = SignerClassInfo.Instance.DecodeString(Value);
            else if (SBStrUtils.__Global.StringEquals(Name, "IgnoreChainValidationErrors", true))
                this.IgnoreChainValidationErrors = SignerClassInfo.Instance.DecodeValue(Value, this.IgnoreChainValidationErrors);
            else if (SBStrUtils.__Global.StringEquals(Name, "ContentType", true))
                this.ContentType = SignerClassInfo.Instance.DecodeString(Value);
            else if (SBStrUtils.__Global.StringEquals(Name, "UseUTF8Filenames", true))
                FUseUTF8Filenames = SignerClassInfo.Instance.DecodeValue(Value, FUseUTF8Filenames);
            else if (SBStrUtils.__Global.StringEquals(Name, "GenerateMetaInfEntry", true))
                FGenerateMetaInfEntry = SignerClassInfo.Instance.DecodeValue(Value, FGenerateMetaInfEntry);
            else if (SBStrUtils.__Global.StringEquals(Name, "ASiCOptions", true))
                FASiCOptions = ASiCSignerEnumUtils.StringToASiCOptions(SignerClassInfo.Instance.DecodeString(Value));
            else if (SBStrUtils.__Global.StringEquals(Name, "TempPath", true))
                this.TempPath = SignerClassInfo.Instance.DecodeString(Value);
            else if (SBStrUtils.__Global.StringEquals(Name, "AsyncDocumentID", true))
                ASyncDocumentID = SignerClassInfo.Instance.DecodeString(Value);
            else if (SBStrUtils.__Global.StringEquals(Name, "RefMimeType", true))
                FRefMimeType = SignerClassInfo.Instance.DecodeString(Value);
            else if (SBStrUtils.__Global.StringEquals(Name, "RefHashAlgorithm", true))
                FRefHashAlgorithm = SignerClassInfo.Instance.DecodeString(Value);
            else if (SBStrUtils.__Global.StringEquals(Name, "XmlRefID", true))
                FXmlRefID = SignerClassInfo.Instance.DecodeString(Value);
            else if (optionMask != 0)
                SetSigningOptionValue(optionMask, SignerClassInfo.Instance.DecodeValue(Value, GetSigningOptionValue(optionMask)));
            else
                base.SetConfigValue(Name, Value);
        }
        
        public string SourceFiles
        {
            get {
                string ret;
                if (this.FSourceFiles.Count > 0)
                {
                    ret = this.FSourceFiles[0];
                    int fileCount = this.FSourceFiles.Count;
                    for (int i = 1; i <= fileCount - 1; i++)
                    {
                        ret = ret + ";" + this.FSourceFiles[i];
                    }
                }
                else
                {
                    ret = "";
                }
                return ret;
            }
            set {
                this.FSourceFiles.Clear();
                string vSemicolon = SBStrUtils.__Global.StringReplace(value, ",", ";");
                string[] fileNames = SBStrUtils.__Global.StringSplit(vSemicolon, ';', true);
                if (fileNames != null)
                {
                    for (int i = 0; i < fileNames.Length; i++)
                    {
                        this.FSourceFiles.Add(fileNames[i]);
                    }
                }
            }
        }

        public string InputFile
        {
            get { return this.FInputFile; }
            set { this.FInputFile = value; }
        }
        
        public Stream InputStream
        {
            get { return this.FInputStream; }
            set { this.FInputStream = value; }
        }
        
        /// <summary>
        /// The setter stores the array returned by CloneBytes; the getter returns the stored array
        /// itself.
        /// </summary>
        public byte[] InputBytes
        {
            get { return this.FInputBytes; }
            set { this.FInputBytes = ComponentUtils.CloneBytes(value); }
        }

        
        public string OutputFile
        {
            get { return this.FOutputFile; }
            set { this.FOutputFile = value; }
        }

        public Stream OutputStream
        {
            get { return this.FOutputStream; }
            set { this.FOutputStream = value; }
        }

        /// <summary>
        /// Read-only. It holds container bytes only after an operation that had neither OutputFile
        /// nor OutputStream set.
        /// </summary>
        public byte[] OutputBytes
        {
            get { return this.FOutputBytes; }
        }

        public byte[] SourceBytes
        {
            get { return this.FSourceBytes; }
            set { this.FSourceBytes = ComponentUtils.CloneBytes(value); }
        }

        public string SourceName
        {
            get { return this.FSourceName; }
            set { this.FSourceName = value; }
        }

        public string Profile
        {
            get { return this.FProfile; }
            set { this.FProfile = value; }
        }
        
        /// <summary>
        /// Values outside the range alUnknown to alA raise instead of being stored.
        /// </summary>
        [SBOnlineProp("ASiCLevel")]
        public int Level
        {
            get { return this.FLevel; }
            set
            {
                if ((value >= (int)TSBASiCLevel.alUnknown) && (value <= (int)TSBASiCLevel.alA))
                    this.FLevel = value;
                else
                    ComponentUtils.RaiseError(0x1000001, "Unsupported level");
            }
        }
        
        public bool Extended
        {
            get { return this.FExtended; }
            set { this.FExtended = value; }
        }

        public string HashAlgorithm
        {
            get { return this.FHashAlgorithm; }
            set { this.FHashAlgorithm = value; }
        }
        
        /// <summary>
        /// Only CAdES, XAdES and Timestamp pass the check; astUnknown is not among them.
        /// </summary>
        [SBOnlineProp("ASiCSignatureType")]
        public int SignatureType
        {
            get { return this.FSignatureType; }
            set
            {
                if (((value != (int)TSBASiCSignatureType.astCAdES) && (value != (int)TSBASiCSignatureType.astXAdES))
                    && (value != (int)TSBASiCSignatureType.astTimestamp))
                    ComponentUtils.RaiseError(0x1000003, "Unsupported signature type");
                this.FSignatureType = value;
            }
        }
        
        /// <summary>
        /// Zero-based position across all signature entries in container order. Timestamp and
        /// Upgrade act on this entry, and a negative value makes them raise.
        /// </summary>
        public int SignatureIndex
        {
            get { return this.FSignatureIndex; }
            set { this.FSignatureIndex = value; }
        }

        /// <summary>
        /// The setter frees the current object. For a non-null value, it creates a new
        /// TElASiCCertificate and clones value's native certificate into it. Assigning null leaves
        /// no signing certificate.
        /// </summary>
        public TElASiCCertificate SigningCertificate
        {
            get { return this.FSigningCertificate; }
            set
            {
                FreeAndNil(ref FSigningCertificate);
                if (value != null)
                {
                    FSigningCertificate = new TElASiCCertificate();
                    value.NativeCertificate.Clone(FSigningCertificate.NativeCertificate, true);
                }
            }
        }
        
        /// <summary>
        /// Assigning a chain loads it into the owned internal chain with Assign rather than keeping
        /// value. Assigning null clears the internal chain and makes the getter return null.
        /// Assigning the object the getter already returns does nothing.
        /// </summary>
        public TElASiCCertificateChain SigningChain
        {
            get { return this.FSigningChain; }
            set
            {
                if (value != this.FSigningChain)
                {
                    if (value != null)
                    {
                        FSigningChainInternal.Assign(value);
                        FSigningChain = FSigningChainInternal;
                    }
                    else
                    {
                        FSigningChainInternal.Clear();
                        FSigningChain = null;
                    }
                }
            }
        }

        public TElASiCExternalCryptoClass ExternalCrypto
        {
            get { return this.FExternalCrypto; }
        }

        /// <summary>
        /// This property and those that follow are views onto FValidator. The values live there and
        /// are shared with validation, timestamping and config lookups.
        /// </summary>
        public string ClaimedSigningTime
        {
            get { return FValidator.ClaimedSigningTime; }
            set { FValidator.ClaimedSigningTime = value; }
        }
        
        public string TimestampServer
        {
            get { return FValidator.TimestampServer; }
            set { FValidator.TimestampServer = value; }
        }

        public bool OfflineMode
        {
            get { return FValidator.OfflineMode; }
            set { FValidator.OfflineMode = value; }
        }

        public bool IgnoreChainValidationErrors
        {
            get { return FValidator.IgnoreChainValidationErrors; }
            set { FValidator.IgnoreChainValidationErrors = value; }
        }

        [SBOnlineProp("RevocationCheckOption")]
        public int RevocationCheck
        {
            get { return FValidator.RevocationCheck; }
            set { FValidator.RevocationCheck = value; }
        }
        
        public TElASiCCertificateChain TrustedCertificates
        {
            get { return FValidator.TrustedCertificates; }
            set { FValidator.TrustedCertificates = value; }
        }

        public TElASiCCertificateChain KnownCertificates
        {
            get { return FValidator.KnownCertificates; }
            set { FValidator.KnownCertificates = value; }
        }

        public TElASiCCertificateChain BlockedCertificates
        {
            get { return FValidator.BlockedCertificates; }
            set { FValidator.BlockedCertificates = value; }
        }

        public TElASiCCRLStorage KnownCRLs
        {
            get { return FValidator.KnownCRLs; }
            set { FValidator.KnownCRLs = value; }
        }

        public TElASiCOCSPStorage KnownOCSPs
        {
            get { return FValidator.KnownOCSPs; }
            set { FValidator.KnownOCSPs = value; }
        }
       
        [SBOnlineProp("ChainValidity")]
        public int ChainValidationResult
        {
            get { return FValidator.ChainValidationResult; }
        }

        public int ChainValidationDetails
        {
            get { return FValidator.ChainValidationDetails; }
        }

        public string ValidationLog
        {
            get { return FValidator.ValidationLog; }
        }

        public TElASiCProxySettings Proxy
        {
            get { return FValidator.Proxy; }
        }

        public TElASiCSocketSettingsClass SocketSettings
        {
            get { return FValidator.SocketSettings; }
        }

        public TElASiCTLSSettingsClass TLSSettings
        {
            get { return FValidator.TLSSettings; }
        }
        
        public TElASiCCertificateChain TLSClientChain
        {
            get { return FValidator.TLSClientChain; }
            set { FValidator.TLSClientChain = value; }
        }

        public TElASiCCertificateChain TLSServerChain
        {
            get { return FValidator.TLSServerChain; }
        }
        
        public string PolicyID
        {
            get { return FValidator.SigPolicyID; }
            set { FValidator.SigPolicyID = value; }
        }
        
        /// <summary>
        /// Stored as bytes in the validator and converted to and from string form by ComponentUtils
        /// on each access.
        /// </summary>
        public string PolicyHash
        {
            get
            {
                byte[] hashBytes = FValidator.SigPolicyHash;
                string ret = ComponentUtils.BytesToString(hashBytes, 0, GetLength(hashBytes));
                return ret;
            }
            set { FValidator.SigPolicyHash = ComponentUtils.StringToBytes(value); }

        }

        public string PolicyHashAlgorithm
        {
            get { return FValidator.SigPolicyHashAlgorithm; }
            set { FValidator.SigPolicyHashAlgorithm = value; }
        }

        public string PolicyURI
        {
            get { return FValidator.SigPolicyURI; }
            set { FValidator.SigPolicyURI = value; }
        }

        /// <summary>
        /// Config-only alias for FOID, the content-type OID used for CAdES signatures.
        /// </summary>
        [SBConfigProperty]
        protected string ContentType
        {
            get { return this.FOID; }
            set { this.FOID = value; }
        }

        [SBConfigProperty]
        protected string ProductionPlace
        {
            get { return FValidator.ProductionPlace; }
            set { FValidator.ProductionPlace = value; }
        }
        
        [SBConfigProperty]
        protected string PolicyUNOrganization
        {
            get { return FValidator.SigPolicyNoticeOrganization; }
            set { FValidator.SigPolicyNoticeOrganization = value; }
        }
        
        /// <summary>
        /// String view of the policy notice numbers. The config methods bypass it and use the
        /// validator's int array form.
        /// </summary>
        [SBConfigProperty]
        protected string PolicyUNNumbers
        {
            get { return FValidator.SigPolicyNoticeNumbers; }
            set { FValidator.SigPolicyNoticeNumbers = value; }
        }
        
        [SBConfigProperty]
        protected string PolicyExplicitText
        {
            get { return FValidator.SigPolicyExplicitText; }
            set { FValidator.SigPolicyExplicitText = value; }
        }

        [SBConfigProperty]
        protected bool IgnoreTimestampFailure
        {
            get { return FValidator.IgnoreTimestampFailure; }
            set { FValidator.IgnoreTimestampFailure = value; }
        }
        
        [SBConfigProperty]
        protected int GracePeriod
        {
            get { return FValidator.GracePeriod; }
            set { FValidator.GracePeriod = value; }
        }
        
        [SBConfigProperty]
        protected bool ForceCompleteChainValidation
        {
            get { return FValidator.ForceCompleteChainValidation; }
            set { FValidator.ForceCompleteChainValidation = value; }
        }
        
        [SBConfigProperty]
        protected string TempPath
        {
            get { return this.FTempPath; }
            set { this.FTempPath = value; }
        }
        
        /// <summary>
        /// Same field that supplies the document ID for DC parameters and for loading saved async
        /// states.
        /// </summary>
        [SBConfigProperty]
        protected string AsyncDocumentID
        {
            get { return this.ASyncDocumentID; }
            set { this.ASyncDocumentID = value; }
        }
        
        [SBOnlineEvent("RemoteSign")]
        public event TSBASiCSignerNotificationEvent OnExternalSign
        {
            add { FOnExternalSign += value; }
            remove { FOnExternalSign -= value; }
        }
        
        [SBOnlineEvent("StoreCertificate")]
        public event TSBASiCSignerStoreCertificateEvent OnStoreCertificate
        {
            add { FOnStoreCertificate += value; }
            remove { FOnStoreCertificate -= value; }
        }
        
        [SBOnlineEvent("StoreCRL")]
        public event TSBASiCSignerStoreCRLEvent OnStoreCRL
        {
            add { FOnStoreCRL += value; }
            remove { FOnStoreCRL -= value; }
        }
        
        [SBOnlineEvent("StoreOCSPResponse")]
        public event TSBASiCSignerStoreOCSPResponseEvent OnStoreOCSPResponse
        {
            add { FOnStoreOCSPResponse += value; }
            remove { FOnStoreOCSPResponse -= value; }
        }

        /// <summary>
        /// Every instance returns the single shared SignerClassInfo object.
        /// </summary>
        public override SBComponentBase.ClassInfo GetClassInfo()
        {
            return SignerClassInfo.Instance;
        }

        /// <summary>
        /// Register and Unregister route through RegisterClass and UnregisterClass, the same
        /// methods SignerClassInfo calls.
        /// </summary>
        public static void Register()
        {
            RegisterClass(SignerClassInfo.Instance);
        }

        public static void Unregister()
        {
            UnregisterClass(SignerClassInfo.Instance);
        }

        public static void RegisterClass(SBComponentBase.ClassInfo Info)
        {
            SBComponentBase.RegisterClass(Info);
        }

        public static void UnregisterClass(SBComponentBase.ClassInfo Info)
        {
            SBComponentBase.UnregisterClass(Info);
        }

        /// <summary>
        /// Adds one timestamp of the given type to the signature entry chosen by SignatureIndex in
        /// an existing container, then writes the container out. A timestamp server is required up
        /// front. CAdES entries are stamped on their CMS signature and XAdES entries through a
        /// temporary XAdES validator. Selecting a standalone timestamp raises, and an index past
        /// the last entry stamps nothing and raises.
        /// </summary>
        [SBOnlineMethod("Timestamp")]
        public void Timestamp(int TimestampType)
        {
            if (ComponentUtils.IsEmptyString(this.TimestampServer))
                ComponentUtils.RaiseError(0x100002, "No timestamp server specified");

            SBASiCContainer.TElASiCContainer nativeContainer = CreateManagedComp();
            try
            {
                BeforeOperation(nativeContainer);
                if (this.FSignatureIndex < 0)
                    ComponentUtils.RaiseFormatError("Failed to load signature data");

                bool sigStamped = false;
                try
                {
                    // For example, with two CAdES signatures of two entries each and
                    // SignatureIndex 2, the first signature's entries bring sigIdx to 1 and 0 and
                    // are skipped. The second signature's first entry brings it to -1 and is
                    // stamped.
                    int sigIdx = this.FSignatureIndex;
                    int sigCount = nativeContainer.ASiCSignatureCount;
                    for (int i = 0; i <= sigCount - 1; i++)
                    {
                        SBASiCContainer.TElASiCSignature signature = nativeContainer.get_ASiCSignatures(i);
                        if (signature is SBASiCContainer.TElASiCCAdESSignature)
                        {
                            SBASiCContainer.TElASiCCAdESSignature sig = (SBASiCContainer.TElASiCCAdESSignature)signature;
                            int entryCount = sig.SignatureEntryCount;
                            for (int j = 0; j <= entryCount - 1; j++)
                            {
                                sigIdx--;
                                if (sigIdx >= 0) continue;
                                SBCMS.TElCMSSignature msg = sig[j].Signature;

                                FValidator.ConfirmTimestamping();
                                SBTSPClient.TElCustomTSPClient tspClient = FValidator.TSPClient;

                                // An unknown TimestampType raises before anything changes. A
                                // non-zero result from the CMS call raises with the code formatted
                                // as five hex digits.
                                int err = 0;
                                switch (TimestampType)
                                {
                                    case (int)TSBASiCSignatureStampType.astSignatureTimestamp:
                                        err = msg.AddTimestamp(tspClient);
                                        break;
                                    case (int)TSBASiCSignatureStampType.astContentTimestamp:
                                        err = msg.AddContentTimestamp(tspClient);
                                        break;
                                    case (int)TSBASiCSignatureStampType.astESCValidationTimestamp:
                                        err = msg.AddValidationTimestamp(tspClient, SBCMS.TSBCMSTimestampType.cvtESC);
                                        break;
                                    case (int)TSBASiCSignatureStampType.astCertsAndCRLsValidationTimestamp:
                                        err = msg.AddValidationTimestamp(tspClient, SBCMS.TSBCMSTimestampType.cvtCertsAndCRLs);
                                        break;
                                    case (int)TSBASiCSignatureStampType.astArchiveValidationTimestamp:
                                        err = msg.AddValidationTimestamp(tspClient, SBCMS.TSBCMSTimestampType.cvtArchive);
                                        break;
                                    case (int)TSBASiCSignatureStampType.astArchiveV2ValidationTimestamp:
                                        err = msg.AddValidationTimestamp(tspClient, SBCMS.TSBCMSTimestampType.cvtArchive2);
                                        break;
                                    case (int)TSBASiCSignatureStampType.astArchiveV3ValidationTimestamp:
                                        err = msg.AddValidationTimestamp(tspClient, SBCMS.TSBCMSTimestampType.cvtArchive3);
                                        break;
                                    default:
                                        ComponentUtils.RaiseError(0x100002, "Invalid timestamp type");
                                        break;
                                }

                                if (err != 0)
                                {
                                    ComponentUtils.RaiseError(0x1B00003, "Timestamping failed: 0x{0}", new object[] { ComponentUtils.IntToHex(err, 5) });
                                }
                                // The container's signature is updated from the modified entry,
                                // and the entry loop is left; sigStamped then stops the outer loop
                                // too.
                                sig.UpdateSignature();
                                sigStamped = true;
                                break;
                            }
                        }
                        else if (signature is SBASiCContainer.TElASiCXAdESSignature)
                        {
                            SBASiCContainer.TElASiCXAdESSignature sig = (SBASiCContainer.TElASiCXAdESSignature)signature;
                            int entryCount = sig.SignatureEntryCount;
                            for (int j = 0; j <= entryCount - 1; j++)
                            {
                                sigIdx--;
                                if (sigIdx >= 0) continue;
                                // A new XAdES validator receives this object's TLS and timestamp
                                // handlers and the shared settings, and works on the entry's XAdES
                                // processor. Its results are copied back into FValidator before it
                                // is freed.
                                TElXAdESValidatorClass validator = new TElXAdESValidatorClass();
                                try
                                {
                                    validator.OnTLSCertValidate += new TSBTLSCertValidateEvent(this.TLSCertValidate);
                                    validator.OnTimestampNeeded += new TSBTimestampNeededEvent(this.ValidateTimestampNeeded);
                                    FValidator.AssignSettingsTo(validator);
                                    validator.AssignSignature((SBXMLAdESIntf.TElXAdESVerifier)sig[j].XAdESProcessor);
                                    if (!validator.XAdESEnabled)
                                    {
                                        ComponentUtils.RaiseError(0x100003, "The signature is not a XAdES signature");
                                    }
                                    validator.AddTimestamp(TimestampType, this.TimestampServer);
                                    FValidator.AssignResultsFrom(validator);
                                }
                                finally
                                {
                                    FreeAndNil(ref validator);
                                }
                                sig.UpdateSignature();
                                sigStamped = true;
                                break;
                            }
                        }
                        else if (signature is SBASiCContainer.TElASiCTimestamp)
                        {
                            // A standalone timestamp counts as one entry, and selecting it raises.
                            sigIdx--;
                            if (sigIdx < 0)
                            {
                                ComponentUtils.RaiseFormatError("Timestamping failed");
                            }
                        }
                        if (sigStamped)
                        {
                            break;
                        }
                    }
                }
                catch (ESBComponentError)
                {
                    // Component errors pass through; any other exception is wrapped with a
                    // timestamping message.
                    throw;
                }
                catch (Exception ex)
                {
                    SBHelper.RaiseFromException(ex, "Timestamping failed");
                }
                // Reached when SignatureIndex is at or beyond the total number of entries.
                if (!sigStamped)
                {
                    ComponentUtils.RaiseFormatError("Failed to load signature data");
                }

                AfterOperation(nativeContainer);
                nativeContainer.Close();
            }
            finally
            {
                // PostValidation runs and the container is freed even when stamping or writing
                // failed.
                this.FValidator.PostValidation();
                FreeAndNil(ref nativeContainer);
            }
        }

        /// <summary>
        /// Synchronous signing; it requires a signing certificate with a private key unless the
        /// type is Timestamp.
        /// </summary>
        [SBOnlineMethod("Sign")]
        public void Sign()
        {
            this.DoSign(false, false);
        }
        
        /// <summary>
        /// The signature value comes from the owner's external-sign handler, so the signing
        /// certificate needs no private key.
        /// </summary>
        [SBOnlineMethod("SignExternal")]
        public void SignExternal()
        {
            this.DoSign(true, false);
        }
        
        /// <summary>
        /// First half of asynchronous signing. DoSign runs in async-format mode, and the async
        /// callbacks leave their state in ASyncState. That state is returned as UTF-8 text, in DC
        /// JSON encoding for the DCAuthJSON mode and DC XML encoding otherwise. The container
        /// written by this call is the input SignAsyncEnd expects together with the returned text.
        /// </summary>
        [SBOnlineMethod("SignAsyncBegin")]
        public string SignAsyncBegin()
        {
            string result;
            try
            {
                this.DoSign(false, true);
                MemoryStream ms = new MemoryStream();
                try
                {
                    if (FExternalCrypto.Mode == ((int)TSBASiCExternalCryptoMode.ecmDCAuthJSON)) {
                        ASyncState.SaveToStream(ms, SBDCJSONEnc.__Global.DCJSONEncoding());
                    } else {
                        ASyncState.SaveToStream(ms, SBDCXMLEnc.__Global.DCXMLEncoding());
                    }
                    result = SBStrUtils.__Global.UTF8ToStr(SBStreams.__Global.StreamReadAll(ms));
                }
                finally
                {
                    FreeAndNil(ref ms);
                }
            }
            finally
            {
                // ASyncState is freed and cleared even on failure, so the next call does not start
                // with stale state.
                FreeAndNil(ref ASyncState);
            }
            return result;
        }
        
        /// <summary>
        /// Second half of asynchronous signing. It loads the saved state, as JSON when the mode is
        /// DCAuthJSON, and opens the container written by SignAsyncBegin. It completes the last
        /// signature in that container. CAdES signatures complete on the CMS signature of their
        /// last entry; XAdES signatures complete through a temporary XML signer whose key info
        /// holds the certificate taken from the state. The container is then written out.
        /// </summary>
        [SBOnlineMethod("SignAsyncEnd")]
        public void SignAsyncEnd(string BinaryState)
        {
            SBASiCContainer.TElASiCContainer Container;
            // The state is loaded before the container is created, so an unreadable state string
            // fails before any input is opened.
            SBDC.TElDCAsyncState State = SBASiCContainerClassHelper.LoadAsyncState(BinaryState, ASyncDocumentID,
                this.FExternalCrypto.Mode == ((int)TSBASiCExternalCryptoMode.ecmDCAuthJSON));
            Container = CreateManagedComp();
            try
            {
                BeforeOperation(Container);
                if (Container.ASiCSignatureCount <= 0)
                {
                    ComponentUtils.RaiseFormatError("No signature found to complete the asynchronous signing");
                }

                try
                {
                    // The last signature and, for CAdES, its last entry are the ones completed,
                    // matching the signature DoSign appended.
                    var sig = Container.get_ASiCSignatures(Container.ASiCSignatureCount - 1);
                    if (sig is SBASiCContainer.TElASiCCAdESSignature)
                    {
                        SBASiCContainer.TElASiCCAdESSignature cAdESSignature = (SBASiCContainer.TElASiCCAdESSignature)sig;
                        SBCMS.TElCMSSignature msg = cAdESSignature[cAdESSignature.SignatureEntryCount - 1].Signature;

                        // The hooks around CompleteAsyncSign let a hook inspect the CMS signature
                        // before and after the saved state is applied.
                        ExecuteHook(0, "ASiCSigner.BeforeCompleteSign.CMSSignature", msg);
                        msg.CompleteAsyncSign(State);
                        ExecuteHook(0, "ASiCSigner.AfterCompleteSign.CMSSignature", msg);

                        cAdESSignature.UpdateSignature();
                    }
                    else if (sig is SBASiCContainer.TElASiCXAdESSignature)
                    {
                        SBASiCContainer.TElASiCXAdESSignature xAdESSignature = (SBASiCContainer.TElASiCXAdESSignature)sig;
                        
                        SBX509.TElX509Certificate signingCert = null;
                        SBXMLSec.TElXMLKeyInfoX509Data keyInfoData = null;
                        SBXMLSig.TElXMLSigner signer = new SBXMLSig.TElXMLSigner((SBBaseClasses.Component)null);
                        try
                        {
                            signingCert = SBXMLUtils.__Global.ExtractSigningCertificateFromAsyncState(State);
                            if (signingCert != null)
                            {
                                // The key info carries only the certificate, without a key value.
                                // When the state holds no certificate, the signer gets no key
                                // data.
                                keyInfoData = new SBXMLSec.TElXMLKeyInfoX509Data(false);
                                keyInfoData.IncludeKeyValue = false;
                                keyInfoData.Certificate = signingCert;
                                signer.KeyData = keyInfoData;
                            }
                        
                            ExecuteHook(0, "XMLSigner.BeforeCompleteAsyncSign.XMLSigner", signer);
                        
                            signer.CompleteAsyncSign(xAdESSignature.XMLDocument, State);
                        }
                        finally
                        {
                            FreeAndNil(ref signer);
                            FreeAndNil(ref keyInfoData);
                            // The extracted certificate is freed last, after the signer and key
                            // info that refer to it.
                            FreeAndNil(ref signingCert);
                        }
                        
                        xAdESSignature.UpdateSignature();
                    }
                    else
                    {
                        ComponentUtils.RaiseFormatError("No signature found to complete the asynchronous signing");
                    }
                }
                catch (ESBComponentError)
                {
                    throw;
                }
                catch (Exception E)
                {
                    SBHelper.RaiseFromException(E, "Failed to sign data");
                }

                AfterOperation(Container);
                Container.Close();
            }
            finally
            {
                FValidator.PostValidation();
                FreeAndNil(ref State);
                FreeAndNil(ref Container);
            }
        }
        
        /// <summary>
        /// Returns the additional data held in a saved async state as UTF-8 text, without opening
        /// any container. The state is loaded with the same document ID and encoding rule as
        /// SignAsyncEnd.
        /// </summary>
        [SBOnlineMethod("ExtractAsyncData")]
        public string ExtractAsyncData(string binState)
        {
            SBDC.TElDCAsyncState state = SBASiCContainerClassHelper.LoadAsyncState(binState,
                this.ASyncDocumentID, this.FExternalCrypto.Mode == ((int)TSBASiCExternalCryptoMode.ecmDCAuthJSON));
            try
            {
                ExecuteHook(0, "ASiCSigner.BeforeExtractAsyncData.AsyncState", state);
                byte[] bytes = SBMessages.TElMessageSigner.ExtractAdditionalDataFromAsyncState(state);
                return SBStrUtils.__Global.UTF8ToStr(bytes);
            }
            finally
            {
                FreeAndNil(ref state);
            }
        }
        
        /// <summary>
        /// Raises the level of the signature entry chosen by SignatureIndex, using the same entry
        /// walk as Timestamp. CAdES entries are upgraded through a tuned processor with remote
        /// signing off. XAdES entries are upgraded through a temporary XAdES validator, using the
        /// level's XAdES form, the timestamp server and the validator's reference timestamp type.
        /// </summary>
        [SBOnlineMethod("Upgrade")]
        public void Upgrade(int ASiCLevel)
        {
            SBASiCContainer.TElASiCContainer Container;

            Container = CreateManagedComp();
            try
            {
                BeforeOperation(Container);
                if (this.FSignatureIndex < 0)
                    ComponentUtils.RaiseFormatError("Failed to load signature data");

                bool sigExtended = false;
                try
                {
                    int sigIdx = this.FSignatureIndex;
                    int sigCount = Container.ASiCSignatureCount;
                    for (int i = 0; i <= sigCount - 1; i++)
                    {
                        SBASiCContainer.TElASiCSignature signature = Container.get_ASiCSignatures(i);
                        if (signature is SBASiCContainer.TElASiCCAdESSignature)
                        {
                            SBASiCContainer.TElASiCCAdESSignature sig = (SBASiCContainer.TElASiCCAdESSignature)signature;
                            int entryCount = sig.SignatureEntryCount;
                            for (int j = 0; j <= entryCount - 1; j++)
                            {
                                sigIdx--;
                                if (sigIdx >= 0) continue;
                                
                                SBCMS.TElCMSSignature msg = sig[j].Signature;
                                SBTSPClient.TElCustomTSPClient tspClient;
                                // Unlike Timestamp, an empty timestamp server is not rejected up
                                // front; CAdES upgrades then receive a null TSP client.
                                if (!ComponentUtils.IsEmptyString(this.TimestampServer))
                                {
                                    FValidator.ConfirmTimestamping();
                                    tspClient = FValidator.TSPClient;
                                }
                                else
                                {
                                    tspClient = null;
                                }

                                var sigProcessor = new SBCAdES.TElCAdESSignatureProcessor(msg);
                                try
                                {
                                    // Passing false keeps remote signing off for the upgrade.
                                    TuneBESSignatureProcessor(sigProcessor, false);

                                    switch (ASiCLevel)
                                    {
                                        case (int)TSBASiCLevel.alT:
                                            sigProcessor.UpgradeToT(tspClient);
                                            break;
                                        case (int)TSBASiCLevel.alC:
                                            sigProcessor.UpgradeToC(tspClient, true);
                                            break;
                                        case (int)TSBASiCLevel.alXType1:
                                            sigProcessor.UpgradeToXType1(tspClient, tspClient);
                                            break;
                                        case (int)TSBASiCLevel.alXType2:
                                            sigProcessor.UpgradeToXType2(tspClient, tspClient);
                                            break;
                                        case (int)TSBASiCLevel.alXLType1:
                                            sigProcessor.UpgradeToXLType1(tspClient, tspClient);
                                            break;
                                        case (int)TSBASiCLevel.alXLType2:
                                            sigProcessor.UpgradeToXLType2(tspClient, tspClient);
                                            break;
                                        case (int)TSBASiCLevel.alBaselineLTA:
                                            sigProcessor.UpgradeToBaselineLTA(tspClient, tspClient);
                                            break;
                                        case (int)TSBASiCLevel.alExtendedA:
                                            sigProcessor.UpgradeToExtendedA(tspClient, tspClient);
                                            break;
                                        default:
                                            // Levels with no upgrade case, such as BES or EPES,
                                            // raise here.
                                            ComponentUtils.RaiseError(0x100001, "Unsupported signature level");
                                            break;
                                    }
                                }
                                finally
                                {
                                    FreeAndNil(ref sigProcessor);
                                }
                                sig.UpdateSignature();
                                sigExtended = true;
                                break;
                            }
                        }
                        else if (signature is SBASiCContainer.TElASiCXAdESSignature)
                        {
                            SBASiCContainer.TElASiCXAdESSignature sig = (SBASiCContainer.TElASiCXAdESSignature)signature;
                            int entryCount = sig.SignatureEntryCount;
                            for (int j = 0; j <= entryCount - 1; j++)
                            {
                                sigIdx--;
                                if (sigIdx >= 0) continue;
                                TElXAdESValidatorClass validator = new TElXAdESValidatorClass();
                                try
                                {
                                    validator.OnTLSCertValidate += new TSBTLSCertValidateEvent(this.TLSCertValidate);
                                    validator.OnTimestampNeeded += new TSBTimestampNeededEvent(this.ValidateTimestampNeeded);
                                    FValidator.AssignSettingsTo(validator);
                                    validator.AssignSignature((SBXMLAdESIntf.TElXAdESVerifier)sig[j].XAdESProcessor);
                                    if (!validator.XAdESEnabled)
                                    {
                                        ComponentUtils.RaiseError(0x100003, "The signature is not a XAdES signature");
                                    }

                                    validator.Upgrade(
                                        ASiCSignerEnumUtils.LevelToXAdESForm(ASiCLevel),
                                        this.TimestampServer,
                                        FValidator.RefsTimestampTypeNative);
                                    FValidator.AssignResultsFrom(validator);
                                }
                                finally
                                {
                                    FreeAndNil(ref validator);
                                }
                                sig.UpdateSignature();
                                sigExtended = true;
                                break;
                            }
                        }
                        else if (signature is SBASiCContainer.TElASiCTimestamp)
                        {
                            // Selecting a standalone timestamp raises, as it does in Timestamp.
                            sigIdx--;
                            if (sigIdx < 0)
                            {
                                ComponentUtils.RaiseFormatError("Operation failed");
                            }
                        }
                        if (sigExtended)
                        {
                            break;
                        }
                    }
                }
                catch (ESBComponentError)
                {
                    throw;
                }
                catch (Exception E)
                {
                    SBHelper.RaiseFromException(E, "Timestamping failed");
                }

                // Reached when SignatureIndex is at or beyond the total number of entries.
                if (!sigExtended) {
                    ComponentUtils.RaiseFormatError("Failed to load signature data");
                }

                AfterOperation(Container);
                Container.Close();
            }
            finally
            {
                this.FValidator.PostValidation();
                FreeAndNil(ref Container);
            }
        }

        /// <summary>
        /// Class descriptor used for registration. The static constructor creates the only public
        /// instance, the protected constructor keeps other code outside derived classes from making
        /// more, and the factory methods create ElASiCSigner objects.
        /// </summary>
        public class SignerClassInfo : SBComponent.ComponentClassInfo
        {
            public static readonly SignerClassInfo Instance;

            protected SignerClassInfo()
            {
            }

            static SignerClassInfo()
            {
                Instance = new SignerClassInfo();
            }

            public override Type ComponentType()
            {
                return typeof(ElASiCSigner);
            }

            public override object CreateInstance(object Owner, object Context)
            {
                return new ElASiCSigner(Owner, Context);
            }

            public override void Register()
            {
                ElASiCSigner.RegisterClass(this);
            }

            public override void Unregister()
            {
                ElASiCSigner.UnregisterClass(this);
            }
        }
    }
}
