using System;

namespace SBCMS
{
    [SBTypes.PopulateAsyncMethods(true)]
    /// <summary>
    /// Represents a timestamp.
    /// </summary>
    public class TElCMSTimestamp : SBBaseClasses.TSBDisposableBase
    {
        private const byte SB_ASN1_SEQUENCE = 0x30;
        private const byte SB_ASN1_OCTETSTRING = 0x04;

        protected internal byte[] FCMS;
        protected internal byte[] FTSTInfo;
        protected internal object FSubject;
        protected internal SBCustomCertStorage.TElCustomCertStorage FCertificates;
        protected internal SBCRLStorage.TElMemoryCRLStorage FCRLs;
        protected internal SBOCSPStorage.TElOCSPResponseStorage FOCSPResponses;
        protected internal SBLists.ArrayList FSignatures;
        protected internal SBTSPClient.TElClientTSPInfo FInfo;
        protected internal TSBCMSTimestampType FTimestampType;
        protected internal bool FUseCachedDigests;
        protected internal bool FNew;
        protected internal bool FUpdated;
        protected internal string FDigestCalcType;

        /// <summary>
        /// Retrieves certificate storage associated with this message.
        /// </summary>
        /// <remarks>
        /// The certificate storage contains additional certificates that may be needed to validate 
        /// the message contents.
        /// </remarks>
        public SBCustomCertStorage.
            TElCustomCertStorage Certificates
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                {
                    return this.FCertificates;
                }
            }
        }

        /// <summary>
        /// Retrieves CRL storage associated with this message.
        /// </summary>
        /// <remarks>
        /// The CRL storage contains additional CRLs that may be needed to validate 
        /// the message contents.
        /// </remarks>
        public SBCRLStorage.
            TElMemoryCRLStorage CRLs
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                {
                    return this.FCRLs;
                }
            }
        }

        /// <summary>
        /// Retrieves OCSP response storage associated with this message.
        /// </summary>
        /// <remarks>
        /// The OCSP response storage contains additional OCSP responses that may be needed to validate 
        /// the message contents.
        /// </remarks>
        public SBOCSPStorage.
            TElOCSPResponseStorage OCSPResponses
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                {
                    return this.FOCSPResponses;
                }
            }
        }

        [System.Runtime.CompilerServices.IndexerName("Signatures")]
        /// <summary>
        /// Returns the signature of this timestamp at the specified index.
        /// </summary>
        public TElCMSSignature this[int Index]
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                TElCMSTimestamp tempThis = this;
                return tempThis.GetSignature(Index);
            }
        }

        /// <summary>
        /// Indicates the number of signatures on this timestamp.
        /// </summary>
        /// Indicates the number of signatures on this timestamp.
        public int SignatureCount
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                TElCMSTimestamp tempThis = this;
                return tempThis.GetSignatureCount();
            }
        }

        /// <summary>
        /// Retrieves an object that contains details of the issued timestamp.
        /// </summary>
        /// <remarks>
        /// This property returns a <see cref="SBTSPClient.TElClientTSPInfo">TElClientTSPInfo</see> object
        /// that represents the structure of the timestamp.
        /// The returned object is owned by this timestamp and lives as long as it does.
        /// </remarks>
        /// Retrieves an object that contains details of the issued timestamp.
        public SBTSPClient.TElClientTSPInfo Info
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return this.FInfo;
            }
        }

        /// <summary>
        /// Indicates this timestamp type.
        /// </summary>
        /// Indicates this timestamp type.
        public TSBCMSTimestampType TimestampType
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return this.FTimestampType;
            }
        }

        /// <summary>
        /// Specifies whether subject's (hash) digests should be cached so that they won't have to be recalculated.
        /// </summary>
        /// <remarks>
        /// This property allows saving processing time by caching subject's digests that are only computed the first time.
        /// Set to True for performance reasons.
        /// </remarks>
        /// Specifies whether subject's (hash) digests should be cached so that they won't have to be recalculated.
        public bool UseCachedDigests
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return this.FUseCachedDigests;
            }

            [System.Diagnostics.DebuggerStepThrough]
            set
            {
                this.FUseCachedDigests = value;
            }
        }

        public string DigestCalcType
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return this.FDigestCalcType;
            }
        }

        /// <summary>
        /// Returns the encoded CMS of this timestamp.
        /// </summary>
        public byte[] CMS
        {
            [System.Diagnostics.DebuggerStepThrough]
            get
            {
                return this.FCMS;
            }
        }

        protected internal void BeforeSave()
        {
        }

        /// <summary>
        /// Saves the timestamp to an array.
        /// </summary>
        /// <remarks>
        /// This method saves the timestamp to a byte array that can later be loaded using 
        /// <see cref="Load">Load</see> method.
        /// </remarks>
        /// Saves the timestamp to an array.
        protected internal byte[] Save()
        {
            byte[] result = SBUtils.__Global.CloneArray(FCMS);

            return result;
        }

        /// <summary>
        /// Loads the timestamp from an array.
        /// </summary>
        /// <remarks>
        /// This method loads the timestamp instance from a byte array previously obtained by calling
        /// of <see cref="Save">Save</see> method. If the method fails, it throws an exception.<br/><br/>
        /// Note that the <see cref="Validate">Validate</see>method must be called separately after calling
        /// of this method: the signatures are not verified during loading.
        /// </remarks>
        /// Loads the timestamp from an array.
        protected internal void Load(byte[] Value)
        {
            TElCMSTimestamp tempThis = this;
            SBPKCS7.TElPKCS7Message msg;
            int err, p, i;
            TElCMSSignature sig;
            SBASN1Tree.TElASN1ConstrainedTag wallcard;
            SBASN1Tree.TElASN1ConstrainedTag wr;
            byte[] tstinfo = SBUtils.__Global.EmptyArray();
            object tmp;
            try
            {
                msg = new SBPKCS7.TElPKCS7Message();
                try
                {
                    // first, try loading a TSP CMS.
                    msg.NoOuterContentInfo = false;
                    msg.ContentType = SBPKCS7.TSBPKCS7ContentType.ctSignedData;
                    err = msg.LoadFromBuffer(Value);
                    /*
                    * check whether we just got a wrapped TSP.
                    * RFC 3161 states that contentInfo could have
                    * wrapped one of:
                    *  {iso(1) member-body(2) us(840) rsadsi(113549) 
                    * pkcs(1) pkcs9(9) smime(16) ct(1) 21}  
                    * 
                    * We're using SEQ tag here.
                    */
                    if (err != 0)
                    {
                        // Fallback when the buffer is not a bare SignedData: accept only an outer
                        // SEQUENCE holding exactly two SEQUENCEs, and retry the PKCS#7 load on the
                        // second one. Any other shape leaves err nonzero and ends in error 9230.
                        wallcard = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
                        try
                        {
                            if (wallcard.LoadFromBuffer(Value))
                                if (wallcard.Count == 1 && wallcard.GetField(0).
                                    CheckType(SB_ASN1_SEQUENCE, true))
                                {
                                    wr = wallcard.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag;
                                    if (wr.Count == 2 && wr.GetField(0).
                                        CheckType(SB_ASN1_SEQUENCE, true) &&
                                        wr.GetField(1).CheckType(SB_ASN1_SEQUENCE, true))
                                    {
                                        p = 0;
                                        // Two-pass encoding: the first SaveToBuffer call with an
                                        // empty buffer only reports the needed size in p,
                                        // SetLength allocates it, and the second call writes the
                                        // bytes. The second SetLength trims to the length actually
                                        // written.
                                        wr.GetField(1).SaveToBuffer(ref tstinfo, 0, ref p);
                                        SBUtils.__Global.SetLength(ref tstinfo, p);
                                        wr.GetField(1).SaveToBuffer(ref tstinfo, 0, ref p);
                                        SBUtils.__Global.SetLength(ref tstinfo, p);
                                        err = msg.LoadFromBuffer(tstinfo);
                                    }
                                }
                        }
                        finally
                        {
                            tmp = wallcard;
                            SBUtils.__Global.FreeAndNil(ref tmp);
                        }
                        if (err != 0)
                        {
                            throw new EElCMSError(9230, err, "Invalid TSP CMS (error {0})", err);
                        }
                    }
                    else
                    {
                        // On a direct load, the whole input is what ReadTSTInfo parses. On the
                        // wrapped path, only the inner SEQUENCE extracted above is parsed.
                        tstinfo = SBUtils.__Global.CloneArray(Value, 0, (((object)Value) == null) ? (0) : (System.Linq.Enumerable.Count(Value)));
                    }
                    // OK - seems to be the right thing. let's copy CMS parts.
                    FCertificates.Clear();
                    msg.SignedData.Certificates.ExportTo(FCertificates);
                    FCRLs.Clear();
                    msg.SignedData.CRLs.ExportTo(FCRLs);
                    FOCSPResponses.Clear();
                    msg.SignedData.OCSPs.ExportTo(FOCSPResponses);
                    // Signatures are appended without clearing FSignatures first, so loading twice
                    // into one instance would leave signers from both loads in the list. UpdateCMS
                    // later requires the signer count to match this list.
                    p = msg.SignedData.SignerCount;
                    i = 0;
                    // The guarded do-while runs zero times when there are no signers. With p
                    // signers it visits indexes 0 to p-1.
                    if (i < p)
                        do
                        {
                            sig = new TElCMSSignature(this, msg.SignedData[i]);
                            FSignatures.Add(sig);
                            i++;
                        }
                        while (!(i == p));
                    // now let's try to load the TSTInfo
                    FTSTInfo = msg.SignedData.Content;

                    // now let's try to read TSTInfo
                    tempThis.ReadTSTInfo(tstinfo, false);
                    // we're not new anymore
                    FUpdated = false;
                }
                finally
                {
                    tmp = msg;
                    SBUtils.__Global.FreeAndNil(ref tmp);
                }
            }
            finally
            {
                // The tstinfo buffer is released even when parsing throws. msg is freed by the
                // inner finally first.
                SBUtils.__Global.ReleaseArray(ref tstinfo);
            }
        }

        protected internal void ClearSignatures()
        {
            int i;
            // The count is captured once before the loop. Every signature is freed before the list
            // is emptied, because the list only holds references and does not dispose them.
            int tmpForVar0 = FSignatures.Count;
            for (i = 0; i < tmpForVar0; i++)
                ((TElCMSSignature)FSignatures[i]).Free();

            FSignatures.Clear();
        }

        /// <summary>
        /// Reads the TSTInfoIN from the message
        /// </summary>
        ///
        /// <remarks>
        /// This protected method reads TSTInfo and places it into its dedicated structure member.
        /// </remarks>
        /// Reads the TSTInfoIN from the message
        protected internal void ReadTSTInfo(byte[] Value, bool NoOuterContentInfo)
        {
            // A nonzero status from ParseCMS means the TSTInfo could not be parsed. It is reported
            // with the same 9230 code that Load uses.
            var status = FInfo.ParseCMS(Value, NoOuterContentInfo);
            if (status != 0)
            {
                throw new EElCMSError(9230, status, "Invalid TSP CMS (error {0})", status);
            }
        }

        /// <summary>
        /// Writes the TSTInfo structure back into the CMS.
        /// </summary>
        ///
        /// <remarks>
        /// This protected method currently produces no data and returns null.
        /// </remarks>
        /// Writes the TSTInfo structure back into the CMS.
        protected internal byte[] WriteTSTInfo()
        {
            byte[] result = null;

            return result;
        }

        /// <summary>
        /// Calculates hash of the specified data using specified hash algorithm.
        /// </summary>
        ///
        /// <remarks>
        /// This protected method calculates a hash of the data in memory using specified hash algorithm.
        /// </remarks>
        /// Calculates hash of the specified data using specified hash algorithm.
        protected internal byte[] CalculateDigest(byte[] AlgID, byte[] Data)
        {
            var h = new SBHashFunction.TElHashFunction(AlgID, (SBCryptoProv.TElCustomCryptoProvider)null);
            try
            {
                // A null Data array is hashed as zero bytes rather than throwing, so the result is
                // the digest of empty input.
                h.Update(Data, 0, (((object)Data) == null) ? (0) : (System.Linq.Enumerable.Count(Data)));
                return h.Finish();
            }
            finally
            {
                object tmp = h;
                SBUtils.__Global.FreeAndNil(ref tmp);
            }
        }

        /// <summary>
        /// Calculates hash of the specified data using specified hash algorithm.
        /// </summary>
        ///
        /// <remarks>
        /// This protected method calculates a hash of the data passed through its
        ///   <see cref="TElCMSContent">TElCMSContent</see> object using specified hash algorithm.
        /// </remarks>
        /// Calculates hash of the specified data using specified hash algorithm.
        protected internal byte[] CalculateDigest(byte[] AlgID, TElCMSContent Data)
        {
            byte[] bkd = null;
            // The content is read in 64 KiB chunks, so large content is never held in memory at
            // once. For example, a 150000-byte content is read in three chunks of 65536, 65536 and
            // 18928 bytes.
            SBUtils.__Global.SetLength(ref bkd, 65536);
            long o;
            int i;
            var h = new SBHashFunction.TElHashFunction(AlgID, (SBCryptoProv.TElCustomCryptoProvider)null);
            try
            {
                o = 0;
                while (o < Data.Size)
                {
                    // Reads are positioned by the absolute offset o, not by a stream cursor. A
                    // chunk may come back shorter than the buffer, and o advances by the count
                    // actually read.
                    i = Data.Read(ref bkd, 0, (((object)bkd) == null) ? (0) : (System.Linq.Enumerable.Count(bkd)), o);
                    h.Update(bkd, (int)0, i);
                    o += i;
                    // A zero-byte read before Size is reached would otherwise loop forever. The
                    // chunk has already been hashed, which is harmless since it is empty.
                    if (i == 0)
                    {
                        throw new EElCMSError(9281, "Unexpected end of data");
                    }
                }
                return h.Finish();
            }
            finally
            {
                object tmp = h;
                SBUtils.__Global.FreeAndNil(ref tmp);
                SBUtils.__Global.ReleaseArray(ref bkd);
            }
        }

        /// <summary>
        /// Adds the specified data to the hash
        /// </summary>
        ///
        /// <remarks>
        /// This protected method adds the raw content to the hash if it is present and ContentOnly is False;
        ///   otherwise it reads the content and adds it to the hash.
        /// </remarks>
        /// Adds the specified data to the hash
        protected internal void AddToDigest(SBHashFunction.TElHashFunction HashFunc,
            TElCMSContent Data, bool ContentOnly)
        {
            byte[] bkd = null;
            long o;
            int i;
            // RawContent is hashed in one call only when it is non-empty and ContentOnly is false.
            // Otherwise the content is streamed through Read in the same chunked loop as
            // CalculateDigest.
            if (((((object)(Data.RawContent)) == null) ? (0) : (System.Linq.Enumerable.Count(Data.RawContent))) > 0 && (!ContentOnly))
                HashFunc.Update(Data.RawContent, 0, (((object)(Data.RawContent)) == null) ? (0) : (System.Linq.Enumerable.Count(Data.RawContent)));
            else
                try
                {
                    SBUtils.__Global.SetLength(ref bkd, 65536);
                    o = 0;
                    while (o < Data.Size)
                    {
                        i = Data.Read(ref bkd, 0, (((object)bkd) == null) ? (0) : (System.Linq.Enumerable.Count(bkd)), o);
                        HashFunc.Update(bkd, (int)0, i);
                        o += i;
                        if (i == 0)
                        {
                            // A zero-length read before Data.Size would loop without end, so it is
                            // reported as truncated data.
                            throw new EElCMSError(9281, "Unexpected end of data");
                        }
                    }
                }
                finally
                {
                    SBUtils.__Global.ReleaseArray(ref bkd);
                }
        }

        /// <summary>
        /// Returns the amount of signatures on this timestamp.
        /// </summary>
        /// <returns>The amount of signatures on this timestamp.</returns>
        /// Returns the amount of signatures on this timestamp.
        protected internal int GetSignatureCount()
        {
            return FSignatures.Count;
        }

        /// <summary>
        /// Gets the signature at the specified index.
        /// </summary>
        /// <param name='Index'>The zero-based signature index.</param>
        /// <returns>
        /// <see cref="TElCMSSignature">TElCMSSignature</see> class instance corresponding to the specified index.
        /// </returns>
        /// Gets the signature at the specified index.
        public TElCMSSignature GetSignature(int Index)
        {
            // The indexer and GetSignature share this lookup. An out-of-range Index fails inside
            // the list, and the as-cast yields null for a non-signature entry.
            TElCMSSignature result = FSignatures[Index] as TElCMSSignature;

            return result;
        }

        /// <summary>
        /// Creates and initializes a new instance of the TElCMSTimestamp class.
        /// </summary>
        /// <param name='Subject'>
        /// The subject containing this timestamp.
        /// </param>
        /// <remarks>The Subject parameter must be either a TElCMSTimestamp class instance,
        /// a TElCMSSignature class instance or TElSignedCMSMessage;
        /// it is used to compute the digest the timestamp is validated against.
        /// </remarks>
        /// Creates and initializes a new instance of the TElCMSTimestamp class.
        public TElCMSTimestamp(object Subject)
        {
            // FCMS starts as an empty array rather than null, so Save and UpdateCMS on a fresh
            // instance clone an empty buffer.
            FCMS = SBUtils.__Global.EmptyArray();

            FSubject = Subject;
            FCertificates = new SBCustomCertStorage.TElMemoryCertStorage(null);
            FCRLs = new SBCRLStorage.TElMemoryCRLStorage();
            FOCSPResponses = new SBOCSPStorage.TElOCSPResponseStorage();
            FSignatures = new SBLists.ArrayList();
            FInfo = new SBTSPClient.TElClientTSPInfo();
            FTimestampType = TSBCMSTimestampType.cvtGeneric;
            FUseCachedDigests = false;
            FNew = false;
            FUpdated = false;
        }

        /// <summary>
        /// Creates and initializes a new instance of the TElCMSTimestamp class.
        /// </summary>
        /// <param name='Subject'>
        /// The subject containing this timestamp.
        /// </param>
        /// <param name='Data'>
        /// Timestamp contents.
        /// </param>
        /// <remarks>The Subject parameter must be either a TElCMSTimestamp class instance,
        /// a TElCMSSignature class instance or TElSignedCMSMessage;
        /// it is used to compute the digest the timestamp is validated against.
        /// </remarks>
        /// Creates and initializes a new instance of the TElCMSTimestamp class.
        public TElCMSTimestamp(object Subject, byte[] Data)
        {
            TElCMSTimestamp tempThis = this;
            FCertificates = new SBCustomCertStorage.TElMemoryCertStorage(null);
            FCRLs = new SBCRLStorage.TElMemoryCRLStorage();
            FOCSPResponses = new SBOCSPStorage.TElOCSPResponseStorage();
            FSignatures = new SBLists.ArrayList();
            FInfo = new SBTSPClient.TElClientTSPInfo();
            // Load runs before FCMS, FSubject and the flags are assigned, and it only needs the
            // storages and FInfo created just above. If it throws, construction fails and FCMS is
            // never set.
            tempThis.Load(Data);
            FCMS = SBUtils.__Global.CloneArray(Data);
            FSubject = Subject;
            FTimestampType = TSBCMSTimestampType.cvtGeneric;
            FUseCachedDigests = false;
            FNew = false;
            FUpdated = false;
        }

        /// <summary>
        /// The destructor is called to destroy the instance of the class.
        /// </summary>
        public override void Destroy()
        {
            TElCMSTimestamp tempThis = this;
            // Signatures are freed before the list that holds them. The storages are freed next,
            // and each field is set to the nil value returned by FreeAndNil.
            tempThis.ClearSignatures();
            object tmp = FInfo;
            SBUtils.__Global.FreeAndNil(ref tmp);
            FInfo = (SBTSPClient.TElClientTSPInfo)tmp;
            tmp = FSignatures;
            SBUtils.__Global.FreeAndNil(ref tmp);
            FSignatures = (SBLists.ArrayList)tmp;
            tmp = FCertificates;
            SBUtils.__Global.FreeAndNil(ref tmp);
            FCertificates = (SBCustomCertStorage.TElCustomCertStorage)tmp;
            tmp = FCRLs;
            SBUtils.__Global.FreeAndNil(ref tmp);
            FCRLs = (SBCRLStorage.TElMemoryCRLStorage)tmp;
            tmp = FOCSPResponses;
            SBUtils.__Global.FreeAndNil(ref tmp);
            FOCSPResponses = (SBOCSPStorage.TElOCSPResponseStorage)tmp;
            SBUtils.__Global.ReleaseArrays(ref FCMS, ref FTSTInfo);
            FSubject = null;
            FCertificates = null;
            base.Destroy();
        }

        /// <summary>
        /// Calculates hash of subject contained into this timestamp and compares it with the one received
        ///   from the TSA.
        /// </summary>
        /// <returns>
        /// True if the subject and the one received are equal, and False otherwise.
        /// </returns>
        /// <remarks>
        /// This method validates contents of this timestamp by computing hash out
        ///   of the subject and by comparing it with the value received from the TSA.
        /// </remarks>
        /// Calculates hash of subject contained into this timestamp and compares it with the one received
        ///   from the TSA.
        public bool Validate()
        {
            TElCMSTimestamp tempThis = this;
            SBASN1Tree.TElASN1ConstrainedTag mimp, tag;
            // A copy of the imprint is parsed, so the buffer released in finally is never the
            // array FInfo owns.
            byte[] mimpp = SBUtils.__Global.CloneArray(FInfo.MessageImprint);
            byte[] alg = null, algParams = null, rhdigest = null, calcdigest = null;
            byte[] h2 = null;
            int i, k;
            byte[] skid = null;
            object ao = default;
            bool result = false;
            byte[] h1h = SBUtils.__Global.EmptyArray();
            try
            {
                // get message imprint:
                mimp = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
                try
                {
                    if (!mimp.LoadFromBuffer(mimpp))
                    {
                        throw new EElCMSError(9231, "Invalid message imprint");
                    }
                    // The expected shape is a single SEQUENCE of two fields: an
                    // AlgorithmIdentifier SEQUENCE and a primitive OCTET STRING holding the TSA's
                    // hash. Any other shape raises error 9231.
                    if (mimp.Count != 1 || !(mimp.GetField(0).CheckType(SB_ASN1_SEQUENCE, true)))
                    {
                        throw new EElCMSError(9231, "Invalid message imprint");
                    }
                    tag = mimp.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag;
                    if (tag.Count != 2 || !(tag.GetField(0).CheckType(SB_ASN1_SEQUENCE, true)) ||
                        !(tag.GetField(1).CheckType(SB_ASN1_OCTETSTRING, false)))
                    {
                        throw new EElCMSError(9231, "Invalid message imprint");
                    }
                    if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(tag.GetField(0), ref alg, ref algParams, false) != 0)
                    {
                        throw new EElCMSError(9231, "Invalid message imprint");
                    }
                    // The stamped digest is compared below against whatever the subject-specific
                    // branch computes with the same algorithm alg.
                    rhdigest = (tag.GetField(1) as SBASN1Tree.TElASN1SimpleTag).Content;

                    if (((object)(FSubject) is TElCMSSignature))
                    {
                        // compute subject's digest
                        switch (tempThis.TimestampType)
                        {
                            case TSBCMSTimestampType.cvtGeneric:
                                // A generic timestamp on a signature covers that signer's
                                // signature value, which is the encrypted digest, not the signed
                                // content.
                                calcdigest = tempThis.CalculateDigest(alg, ((TElCMSSignature)FSubject).FPKCS7Signer.EncryptedDigest);
                                break;
                            case TSBCMSTimestampType.cvtContent:
                                {
                                    ao = FSubject;
                                    // The loop walks the FSubject chain of nested signatures up to
                                    // the owning signed message. A null link, or any link that is
                                    // not a signature, means the chain has no message and raises
                                    // error 9251.
                                    while (!(ao is TElSignedCMSMessage))
                                    {
                                        if (ao is TElCMSSignature)
                                        {
                                            ao = ((TElCMSSignature)ao).FSubject;
                                        }
                                        else
                                        {
                                            ao = null;
                                        }
                                        if (ao == null)
                                        {
                                            break;
                                        }
                                    }
                                    if (ao == null)
                                    {
                                        throw new EElCMSError(9251, "No signed data found");
                                    }
                                    calcdigest = tempThis.CalculateDigest(alg, ((TElSignedCMSMessage)ao).FContent);
                                    break;
                                }
                            default:
                                {
                                    i = -1;
                                    int tmpForVar0 = ((TElCMSSignature)FSubject).ValidationTimestampCount;
                                    for (k = 0; k < tmpForVar0; k++)
                                        if (object.ReferenceEquals(((TElCMSSignature)FSubject).get_ValidationTimestamps(k), this))
                                        {
                                            i = k;
                                            break;
                                        }
                                    switch (tempThis.TimestampType)
                                    {
                                        case TSBCMSTimestampType.cvtArchive3:
                                            // For a signature timestamp, the loop looks for an ATS
                                            // hash-index attribute among the first signer's custom
                                            // unsigned attributes. Its first value is passed on as
                                            // skid, and the first match wins.
                                            if ((i >= 0) && (((TElCMSSignature)FSubject).get_ValidationTimestamps(i).
                                                SignatureCount > 0))
                                            {
                                                int tmpForVar1 = ((TElCMSSignature)FSubject).get_ValidationTimestamps(i)[0].FCustomUnsignedAttributes.
                                                Count;
                                                for (k = 0; k < tmpForVar1; k++)
                                                {
                                                    if (SBUtils.__Global.CompareContent(((TElCMSSignature)FSubject).get_ValidationTimestamps(i)[0].
                                                        FCustomUnsignedAttributes[k], SBConstants.__Global.SB_OID_ATSHASHINDEX) ||
                                                        SBUtils.__Global.CompareContent(((TElCMSSignature)FSubject).get_ValidationTimestamps(i)[0].FCustomUnsignedAttributes[k],
                                                        SBConstants.__Global.SB_OID_ATSHASHINDEXV2))
                                                    {
                                                        skid = SBUtils.__Global.CloneArray(((TElCMSSignature)FSubject).get_ValidationTimestamps(i)[0].
                                                            FCustomUnsignedAttributes.get_Values(k)[0]);
                                                        break;
                                                    }
                                                }
                                            }
                                            break;
                                        default:
                                            break;
                                    }
                                    // This call may also fill h1h and h2 with alternative
                                    // imprints. These are tried below when the primary digest does
                                    // not match.
                                    calcdigest = ((TElCMSSignature)FSubject).CalculateValidationTimestampImprint(tempThis.TimestampType, SBConstants.__Global.GetAlgorithmByOID(alg, false),
                                        i, ((TElCMSSignature)FSubject).FLiberalMode, ref h1h, ref h2, tempThis.Info.Time, ref skid);
                                    break;
                                }
                        }
                    }
                    else if (((object)(FSubject) is TElCMSTimestamp))
                    {
                        calcdigest = tempThis.CalculateDigest(alg, ((TElCMSTimestamp)FSubject).FTSTInfo);
                    }
                    else if (((object)(FSubject) is TElSignedCMSMessage))
                    {
                        // The cached hash is used only when caching is enabled. An empty result
                        // from the cache forces recomputation, and a non-empty computed digest is
                        // stored back for later calls.
                        if (FUseCachedDigests)
                        {
                            calcdigest = ((TElSignedCMSMessage)FSubject).FContentHash.GetHash(SBConstants.__Global.GetAlgorithmByOID(alg, false));
                        }
                        else
                        {
                            SBUtils.__Global.SetLength(ref calcdigest, 0);
                        }
                        if (((((object)calcdigest) == null) ? (0) : (System.Linq.Enumerable.Count(calcdigest))) == 0)
                        {
                            calcdigest = tempThis.CalculateDigest(alg, ((TElSignedCMSMessage)FSubject).FContent);
                            if (((((object)calcdigest) == null) ? (0) : (System.Linq.Enumerable.Count(calcdigest))) > 0)
                            {
                                ((TElSignedCMSMessage)FSubject).FContentHash.SetHash(SBConstants.__Global.GetAlgorithmByOID(alg, false), calcdigest);
                            }
                        }
                    }
                    // compare digests
                    FDigestCalcType = "";
                    // Lengths are compared before contents, so digests of different lengths never
                    // match. A subject of an unhandled type leaves calcdigest null, which matches
                    // only an empty stamped digest.
                    if (((((object)rhdigest) == null) ? (0) : (System.Linq.Enumerable.Count(rhdigest))) == ((((object)calcdigest) == null) ? (0) : (System.Linq.Enumerable.Count(calcdigest))))
                    {
                        result = SBUtils.__Global.CompareContent(rhdigest, calcdigest);
                    }
                    // The legacy imprints are tried only when the primary comparison failed and
                    // they are non-empty. h1h is tried before h2.
                    if (!result && ((((object)h1h) == null) ? (0) : (System.Linq.Enumerable.Count(h1h))) > 0)
                    {
                        if (((((object)rhdigest) == null) ? (0) : (System.Linq.Enumerable.Count(rhdigest))) == ((((object)h1h) == null) ? (0) : (System.Linq.Enumerable.Count(h1h))))
                        {
                            result = SBUtils.__Global.CompareContent(rhdigest, h1h);
                            if (result)
                                FDigestCalcType = "Legacy (RFC5126, P6), T1";
                        }
                    }
                    if (!result && ((((object)h2) == null) ? (0) : (System.Linq.Enumerable.Count(h2))) > 0)
                    {
                        if (((((object)rhdigest) == null) ? (0) : (System.Linq.Enumerable.Count(rhdigest))) == ((((object)h2) == null) ? (0) : (System.Linq.Enumerable.Count(h2))))
                        {
                            result = SBUtils.__Global.CompareContent(rhdigest, h2);
                            if (result)
                                FDigestCalcType = "Legacy (RFC5126, P6), T2";
                        }
                    }
                }
                finally
                {
                    object tmp = mimp;
                    SBUtils.__Global.FreeAndNil(ref tmp);
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArrays(ref alg, ref algParams, ref rhdigest, ref calcdigest, ref h1h, ref h2, ref skid);
                SBUtils.__Global.ReleaseArray(ref mimpp);
            }
            return result;
        }

        /// <summary>
        /// Creates a new CMS out of this timestamp.
        /// </summary>
        /// <remarks>
        /// Call this method to create a new version of CMS from the timestamp object.
        /// </remarks>
        /// Creates a new CMS out of this timestamp.
        public void UpdateCMS()
        {
            SBPKCS7.TElPKCS7Message msg;
            int err, p, i;
            TElCMSSignature sig;
            SBASN1Tree.TElASN1ConstrainedTag wallcard;
            SBASN1Tree.TElASN1ConstrainedTag wr;
            byte[] tstinfo = null;
            byte[] tscms = SBUtils.__Global.CloneArray(FCMS);
            object tmp;
            try
            {
                msg = new SBPKCS7.TElPKCS7Message();
                try
                {
                    // first, try loading a TSP CMS.
                    msg.NoOuterContentInfo = false;
                    msg.ContentType = SBPKCS7.TSBPKCS7ContentType.ctSignedData;
                    // UpdateCMS re-parses the stored FCMS, using the same direct-then-wrapped
                    // detection as Load, so the rebuilt message keeps the original content and
                    // structure.
                    err = msg.LoadFromBuffer(tscms);
                    /*
                    * check whether we just got a wrapped TSP.
                    * RFC 3161 states that contentInfo could have
                    * wrapped one of:
                    *  {iso(1) member-body(2) us(840) rsadsi(113549) 
                    * pkcs(1) pkcs9(9) smime(16) ct(1) 21}  
                    * 
                    * We're using SEQ tag here.
                    */
                    if (err != 0)
                    {
                        wallcard = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
                        try
                        {
                            if (wallcard.LoadFromBuffer(tscms))
                                if (wallcard.Count == 1 && wallcard.GetField(0).CheckType(SB_ASN1_SEQUENCE, true))
                                {
                                    wr = wallcard.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag;
                                    if (wr.Count == 2 && wr.GetField(0).CheckType(SB_ASN1_SEQUENCE, true) &&
                                        wr.GetField(1).CheckType(SB_ASN1_SEQUENCE, true))
                                    {
                                        p = 0;
                                        wr.GetField(1).SaveToBuffer(ref tstinfo, 0, ref p);
                                        SBUtils.__Global.SetLength(ref tstinfo, p);
                                        wr.GetField(1).SaveToBuffer(ref tstinfo, 0, ref p);
                                        SBUtils.__Global.SetLength(ref tstinfo, p);
                                        err = msg.LoadFromBuffer(tstinfo);
                                    }
                                }
                        }
                        finally
                        {
                            tmp = wallcard;
                            SBUtils.__Global.FreeAndNil(ref tmp);
                        }
                        if (err != 0)
                        {
                            throw new EElCMSError(9230, err, "Invalid TSP CMS (error {0})", err);
                        }
                    }
                    // The rebuild relies on FSignatures matching the parsed signers one-to-one by
                    // index. A count mismatch means the object no longer describes this CMS.
                    if (msg.SignedData.SignerCount != FSignatures.Count)
                    {
                        throw new EElCMSError(9285, "Inconsistent timestamp state");
                    }
                    // Certificates, CRLs and OCSP responses in the message are replaced entirely
                    // by the current contents of this object's storages.
                    msg.SignedData.Certificates.Clear();
                    msg.SignedData.CRLs.Clear();
                    msg.SignedData.OCSPs.Clear();
                    FCertificates.ExportTo(msg.SignedData.Certificates);
                    FCRLs.ExportTo(msg.SignedData.CRLs);
                    FOCSPResponses.ExportTo(msg.SignedData.OCSPs);
                    err = msg.SignedData.SignerCount;
                    i = 0;
                    if (i < err)
                        do
                        {
                            sig = FSignatures[i] as TElCMSSignature;
                            sig.BeforeSave();
                            // The attribute lists are emptied before Assign so no attribute from
                            // the parsed signer survives alongside the copied ones.
                            msg.SignedData[i].AuthenticatedAttributes.Count = 0;
                            msg.SignedData[i].UnauthenticatedAttributes.Count = 0;
                            msg.SignedData[i].Assign(sig.FPKCS7Signer);
                            i++;
                        }
                        while (!(i == err));
                    p = 0;
                    SBUtils.__Global.ReleaseArray(ref tscms);
                    // The first SaveToBuffer only measures the size into p. The second call must
                    // succeed, or the rebuild fails with error 9286.
                    msg.SaveToBuffer(ref tscms, ref p);
                    SBUtils.__Global.SetLength(ref tscms, p);
                    if (!msg.SaveToBuffer(ref tscms, ref p))
                    {
                        throw new EElCMSError(9286, "Internal error");
                    }
                    SBUtils.__Global.SetLength(ref tscms, p);
                    // FCMS changes only after a successful save, so a failure anywhere above
                    // leaves the previous encoding in place. FUpdated marks the rebuild.
                    FCMS = SBUtils.__Global.CloneArray(tscms);
                    FUpdated = true;
                }
                finally
                {
                    tmp = msg;
                    SBUtils.__Global.FreeAndNil(ref tmp);
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArrays(ref tstinfo, ref tscms);
            }
        }
    }
}
