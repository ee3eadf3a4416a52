/*
 * Parses, stores, re-serializes and signature-checks OCSP responses held as DER-encoded ASN.1.
 * Load is the entry point. It copies the raw bytes into FData and unwraps an outer response
 * envelope when one is present, keeping the basic response in FDataBasic. It then fills the
 * responder ID, production time, single responses, signature fields and embedded certificates. The
 * Save methods return the stored bytes, with SaveFull rebuilding the envelope when only a bare
 * basic response was loaded. Validate picks a signer through IsSignerCertificate and
 * GetSignerCertificate and then verifies FSig over FTBS with that signer's key.
 */
namespace SBOCSPClient
{
    using System;
    using System.Runtime.CompilerServices;
    using SBTypes;
    using SBBaseClasses;
    using SBLists;
    using SBCustomCertStorage;
    using SBASN1Tree;
    using SBOCSPCommon;
    using SBX509;
    using SBPKCS7Utils;
    using SBPKICommon;
    using SBPublicKeyCrypto;
    using SBHashFunction;
    using SBCMSUtils;
    using static SBUtils.__Global;
    using static SBBaseClasses.__Global;
    using static SBOCSPCommon.__Global;
    using static SBConstants.__Global;
    using static SBPKCS7Utils.__Global;
    using static SBSHA.__Global;
    using static SBRDN.__Global;

    /// <include file='.\ElOCSPClient\TElOCSPResponse.xml' path='.'/>
    [PopulateAsyncMethods(true)]
    public class TElOCSPResponse : TSBDisposableBase
    {
	/// <summary>
	/// Algorithm constant resolved from the signature algorithm OID by Load; Clear resets it to
	/// 32767.
	/// </summary>
	private int FSignatureAlgorithm;
	/// <summary>
	/// Certificates embedded in the response. Load adds them with the second Add argument set to
	/// true and then frees its own instance, so the storage keeps what it needs independently of
	/// the loop's temporary object.
	/// </summary>
	private TElMemoryCertStorage FCertificates;
	/// <summary>
	/// Responder identity: either a name or a key hash, as filled by Load. IsSignerCertificate and
	/// GetSignerCertificate match against it.
	/// </summary>
	private TElOCSPResponderID FResponderID;
	private DateTime FProducedAt;
	/// <summary>
	/// Owned TElOCSPSingleResponse objects; Clear and Destroy free each one before the list itself
	/// is emptied or freed.
	/// </summary>
	private ArrayList FResponses;
	/// <summary>
	/// The whole loaded element, trimmed to the length of the first ASN.1 element. Save, EqualsTo
	/// and GetOCSPResponseHash work on these bytes.
	/// </summary>
	private byte[] FData;
	/// <summary>
	/// The basic response bytes: the unwrapped inner content when an envelope was loaded, otherwise
	/// a copy of FData.
	/// </summary>
	private byte[] FDataBasic;
	/// <summary>
	/// DER encoding of the to-be-signed part of the basic response; Validate verifies FSig over
	/// exactly these bytes.
	/// </summary>
	private byte[] FTBS;
	/// <summary>
	/// Raw content of the signature bit string field, taken without further decoding.
	/// </summary>
	private byte[] FSig;
	/// <summary>
	/// Set to the same value as FSignatureAlgorithm in Load; Validate derives the hash algorithm
	/// from this copy.
	/// </summary>
	private int FSigAlg;
	/// <summary>
	/// Signature algorithm OID; Validate passes it to the crypto factory to pick the verifier.
	/// </summary>
	private byte[] FSigAlgOID;
	/// <summary>
	/// Callback consulted by GetSignerCertificate when no embedded certificate matches the
	/// responder.
	/// </summary>
	private TSBCMSCertificateNeededEvent FOnCertificateNeeded;

        /// <summary>
        /// Null-tolerant length, so every size check below treats a null array as empty (0) rather
        /// than failing.
        /// </summary>
        private static int LengthOf(byte[] value)
        {
            return value != null ? value.Length : 0;
        }

        private int GetResponseCount()
        {
            int count = FResponses.Count;
            return count;
        }

        /// <include file='.\ElOCSPClient\TElOCSPResponse.xml' path='TElOCSPResponse/GetResponse/*'/>
        public TElOCSPSingleResponse GetResponse(int Index)
        {
            // The "as" cast yields null for a non-response entry, but an index outside
            // 0..ResponseCount-1 still throws from the list.
            TElOCSPSingleResponse response = FResponses[Index] as TElOCSPSingleResponse;
            return response;
        }

        /// <include file='.\ElOCSPClient\TElOCSPResponse.xml' path='TElOCSPResponse/Create[@name=""]/*'/>
        public TElOCSPResponse() : base()
        {
            // All three owned objects are created up front, so Clear can be called on a fresh
            // instance without null checks.
            FCertificates = new TElMemoryCertStorage(null);

            FResponderID = new TElOCSPResponderID();

            FResponses = new ArrayList();
        }

        /// <include file='.\ElOCSPClient\TElOCSPResponse.xml' path='TElOCSPResponse/Destroy/*'/>
        public override void Destroy()
        {
	    // Clear runs first because it frees every single response held in FResponses; freeing the
	    // list alone would not free them.
	    Clear();

	    {
                // FreeAndNil takes an object by ref, so each field goes through a local and is
                // written back (as null) afterwards.
                object localObject = FCertificates;
                FreeAndNil(ref localObject);
                FCertificates = (TElMemoryCertStorage)localObject;
            }

	    {
                object localObject = FResponderID;
                FreeAndNil(ref localObject);
                FResponderID = (TElOCSPResponderID)localObject;
            }

	    {
                object localObject = FResponses;
                FreeAndNil(ref localObject);
                FResponses = (ArrayList)localObject;
            }


            base.Destroy();
        }

        /// <include file='.\ElOCSPClient\TElOCSPResponse.xml' path='TElOCSPResponse/Clear/*'/>
        public void Clear()
        {
            int i;

            // Each entry is owned, so it is freed before the list is emptied. With no responses,
            // stop is -1 and the loop body never runs.
            int stop = FResponses.Count - 1;

            for (i = 0; i <= stop; i++)
                ((TElOCSPSingleResponse)(FResponses[i])).Free();

            FResponses.Clear();
            FCertificates.Clear();
            // 32767 is the reset value shared by both algorithm fields; Load overwrites it only
            // after a successful parse.
            FSignatureAlgorithm = 32767;
            FResponderID.Clear();
            // OLE automation date 0, used as the "not produced" value for ProducedAt.
            FProducedAt = DateTimeFromOADate((double)0);
            FTBS = EmptyArray();
            FSig = EmptyArray();
            FSigAlg = 32767;
        }

        /// <include file='.\ElOCSPClient\TElOCSPResponse.xml' path='TElOCSPResponse/Assign/*'/>
        public void Assign(TElOCSPResponse Source)
        {
            // The source's raw bytes are cloned and re-parsed, so this instance gets its own
            // responses, certificates and responder ID rather than references into Source.
            byte[] _buf = CloneArray(Source.FData);

            // Load clears this instance first, so any earlier content is replaced, not merged.
            Load(_buf, 0, LengthOf(_buf));

            ReleaseArray(ref _buf);
        }

        /// <include file='.\ElOCSPClient\TElOCSPResponse.xml' path='TElOCSPResponse/Load[@name="Buffer$StartIndex$Size"]/*'/>
        public void Load(byte[] Buffer, int StartIndex, int Size)
        {
            TElASN1ConstrainedTag tag, ctag, tbs, sub, algTag;
            TElASN1SimpleTag stag;
            int size, index, i, stop, loaded;
            TElOCSPSingleResponse response;
            TElX509Certificate cert;
            byte[] algOID = null;
            byte[] algParams = null;
            byte[] certBuf = null;
            byte[] basic = null;
            object localObject;

            // Resets state before parsing, so a parse that throws leaves the object cleared or
            // partly filled, never mixed with the previous response.
            Clear();
            // FData first takes all Size bytes, then is cut down below to the length the parser
            // consumed.
            SetLength(ref FData, Size);
            SBMove(Buffer, StartIndex, FData, 0, LengthOf(FData));

            tag = TElASN1ConstrainedTag.CreateInstance();
            try
            {
                // LoadFromBufferSingle parses one element and returns its length, or -1 on
                // failure.
                loaded = tag.LoadFromBufferSingle(Buffer, StartIndex, Size);

                if (loaded == -1)
                    throw new EElOCSPError("Invalid OCSP response");

                // Drops trailing bytes. Example: Size 2000 with a 1800-byte first element leaves
                // FData at 1800 bytes.
                SetLength(ref FData, loaded);

                // Exactly one top-level constructed SEQUENCE (tag 48) is accepted.
                if (tag.Count != 1 || !tag.GetField(0).CheckType(48, true))
                    throw new EElOCSPError("Invalid OCSP response");

                ctag = tag.GetField(0) as TElASN1ConstrainedTag;

                // Two fields means an envelope: a status field followed by an explicit tag holding
                // the OID and an octet string. Any other count is treated as a bare basic
                // response, whose bytes become FDataBasic unchanged.
                if (ctag.Count == 2)
                {
                    // The status must be a primitive field with non-empty content; its value is
                    // not checked here.
                    stag = ctag.GetField(0) as TElASN1SimpleTag;

                    if (stag == null || LengthOf(stag.Content) == 0)
                        throw new EElOCSPError("Invalid OCSP response");

                    // Steps into the explicit wrapper, then into the SEQUENCE inside it that holds
                    // the type OID and the payload.
                    ctag = ctag.GetField(1) as TElASN1ConstrainedTag;

                    if (ctag == null || ctag.Count < 1)
                        throw new EElOCSPError("Invalid OCSP response");

                    ctag = ctag.GetField(0) as TElASN1ConstrainedTag;

                    if (ctag == null || ctag.Count < 1)
                        throw new EElOCSPError("Invalid OCSP response");

                    stag = ctag.GetField(0) as TElASN1SimpleTag;

                    if (stag == null || LengthOf(stag.Content) == 0)
                        throw new EElOCSPError("Invalid OCSP response");

                    // Only the basic response type OID is accepted; any other response type fails
                    // the load.
                    if (!CompareMem(stag.Content, (byte[])SB_OCSP_OID_BASIC_RESPONSE))
                        throw new EElOCSPError("Invalid OCSP response");

                    // The octet string content is the DER of the basic response, copied out for a
                    // second parse.
                    stag = ctag.GetField(1) as TElASN1SimpleTag;

                    if (stag == null || LengthOf(stag.Content) == 0)
                        throw new EElOCSPError("Invalid OCSP response");

                    SetLength(ref basic, LengthOf(stag.Content));
                    SBMove(stag.Content, 0, basic, 0, LengthOf(stag.Content));

                    // The envelope tree is freed here, and tag now points to a new tree for the
                    // inner bytes. The finally block frees whichever tree tag holds at the end.
                    localObject = tag;
                    FreeAndNil(ref localObject);
                    tag = (TElASN1ConstrainedTag)localObject;

                    tag = TElASN1ConstrainedTag.CreateInstance();

                    // Unlike the outer parse, this requires the whole inner content to load
                    // successfully.
                    if (!tag.LoadFromBuffer(basic, 0, LengthOf(basic)))
                        throw new EElOCSPError("Invalid OCSP response");

                    if (tag.Count != 1 || !tag.GetField(0).CheckType(48, true))
                        throw new EElOCSPError("Invalid OCSP response");

                    // ctag is re-pointed into the new tree, so both branches continue with ctag as
                    // the basic response SEQUENCE.
                    FDataBasic = CloneArray(basic);
                    ctag = tag.GetField(0) as TElASN1ConstrainedTag;
                }
                else
                    FDataBasic = CloneArray(FData);

                // The basic response must hold the tbs data, the algorithm identifier, the
                // signature and optionally a certificate list: 3 or 4 fields.
                if (ctag.Count < 3 || ctag.Count > 4)
                    throw new EElOCSPError("Invalid OCSP response");

                // Field types checked: SEQUENCE, SEQUENCE, and primitive BIT STRING (tag 3).
                if (!ctag.GetField(0).CheckType(48, true) || !ctag.GetField(1).CheckType(48, true) || !ctag.GetField(2).CheckType(3, false))
                    throw new EElOCSPError("Invalid OCSP response");

                tbs = ctag.GetField(0) as TElASN1ConstrainedTag;
                size = 0;
                // Size-query pattern: the first call with size 0 reports the needed length, the
                // buffer is grown to it, and the second call writes the bytes.
                tbs.SaveToBuffer(ref FTBS, ref size);
                SetLength(ref FTBS, size);
                tbs.SaveToBuffer(ref FTBS, ref size);
                SetLength(ref FTBS, size);

                // index walks the tbs fields in order, and each optional or required item advances
                // it. The bounds checks guard every GetField(index).
                index = 0;

                if (index >= tbs.Count)
                    throw new EElOCSPError("Invalid OCSP response");

                // An optional leading [0] field (tag 160) is skipped without being read.
                if (tbs.GetField(index).CheckType(160, true))
                    index++;

                if (index >= tbs.Count)
                    throw new EElOCSPError("Invalid OCSP response");

                // Both responder forms are reset so that only the one found below is populated.
                FResponderID.FName.Clear();
                FResponderID.FSHA1KeyHash = EmptyArray();

                // [1] (tag 161) carries the responder name as a wrapped SEQUENCE; [2] (tag 162)
                // carries an OCTET STRING key hash. Any other tag fails the load.
                if (tbs.GetField(index).CheckType(161, true))
                {
                    sub = tbs.GetField(index) as TElASN1ConstrainedTag;

                    if (sub.Count == 1 && sub.GetField(0).CheckType(48, true))
                        FResponderID.FName.LoadFromTag(sub.GetField(0) as TElASN1ConstrainedTag, false);
                    else
                        throw new EElOCSPError("Invalid OCSP response");

                    index++;
                }
                else if (tbs.GetField(index).CheckType(162, true))
                {
                    sub = tbs.GetField(index) as TElASN1ConstrainedTag;

                    // The key hash array is taken by reference from the parsed tag, not copied.
                    if (sub.Count == 1 && sub.GetField(0).CheckType(4, false))
                        FResponderID.FSHA1KeyHash = (sub.GetField(0) as TElASN1SimpleTag).Content;
                    else
                        throw new EElOCSPError("Invalid OCSP response");

                    index++;
                }
                else
                    throw new EElOCSPError("Invalid OCSP response");

                if (index >= tbs.Count)
                    throw new EElOCSPError("Invalid OCSP response");

                // The production time must be a GeneralizedTime (tag 24) at this position.
                if (tbs.GetField(index).CheckType(24, false))
                    FProducedAt = GeneralizedTimeToDateTime(StringOfBytes((tbs.GetField(index) as TElASN1SimpleTag).Content));
                else
                    throw new EElOCSPError("Invalid OCSP response");

                index++;

                if (index >= tbs.Count)
                    throw new EElOCSPError("Invalid OCSP response");

                // The responses SEQUENCE must follow. Entries inside it that are not SEQUENCEs are
                // skipped without error.
                if (tbs.GetField(index).CheckType(48, true))
                {
                    sub = tbs.GetField(index) as TElASN1ConstrainedTag;
                    stop = sub.Count - 1;

                    for (i = 0; i <= stop; i++)
                    {
                        if (sub.GetField(i).CheckType(48, true))
                        {
                            response = new TElOCSPSingleResponse();
                            try
                            {
                                // If one entry fails to parse, that entry is freed and the
                                // exception rethrown; entries added before it remain in
                                // FResponses.
                                response.LoadFromTag(sub.GetField(i) as TElASN1ConstrainedTag);
                                FResponses.Add(response);
                            }
                            catch (Exception)
                            {
                                localObject = response;
                                FreeAndNil(ref localObject);
                                response = (TElOCSPSingleResponse)localObject;
                                throw;
                            }
                        }
                    }
                }
                else
                    throw new EElOCSPError("Invalid OCSP response");

                // Algorithm and signature come from the outer basic response fields, not from the
                // tbs part.
                algTag = ctag.GetField(1) as TElASN1ConstrainedTag;

                // A nonzero result means the identifier could not be processed, and the load
                // fails.
                if (ProcessAlgorithmIdentifier(algTag, ref algOID, ref algParams, false) != 0)
                    throw new EElOCSPError("Unsupported signature algorithm");

                FSignatureAlgorithm = GetAlgorithmByOID(algOID, false);
                FSigAlg = FSignatureAlgorithm;
                FSigAlgOID = algOID;
                FSig = (ctag.GetField(2) as TElASN1SimpleTag).Content;

                // The optional fourth field is a [0] wrapper around a SEQUENCE of certificates.
                // Without it, no certificates are loaded.
                if (ctag.Count > 3 && ctag.GetField(3).CheckType(160, true))
                {
                    sub = ctag.GetField(3) as TElASN1ConstrainedTag;

                    if (sub.Count == 1 && sub.GetField(0).CheckType(48, true))
                    {
                        sub = sub.GetField(0) as TElASN1ConstrainedTag;
                        stop = sub.Count - 1;

                        for (i = 0; i <= stop; i++)
                        {
                            // Each certificate element is re-encoded to its own buffer through the
                            // same size-query pattern, then loaded as an X.509 certificate.
                            size = 0;
                            sub.GetField(i).SaveToBuffer(ref certBuf, ref size);
                            SetLength(ref certBuf, size);
                            sub.GetField(i).SaveToBuffer(ref certBuf, ref size);

                            try
                            {
                                // The certificate is freed in finally whether or not loading
                                // succeeds.
                                cert = new TElX509Certificate((TSBComponentBase)null);
                                try
                                {
                                    cert.LoadFromBuffer(certBuf, 0, size);
                                    FCertificates.Add(cert, true);
                                }
                                finally
                                {
                                    localObject = cert;
                                    FreeAndNil(ref localObject);
                                    cert = (TElX509Certificate)localObject;
                                }
                            }
                            catch (Exception E)
                            {
                                // A bad certificate aborts the load only when
                                // DefaultExceptionHandler returns true. Otherwise it is skipped
                                // and the loop moves to the next one.
                                if (DefaultExceptionHandler(E, ""))
                                    throw;
                            }
                        }
                    }
                }
            }
            finally
            {
                // Runs on success and failure alike: it frees the current tree and releases the
                // scratch buffers.
                localObject = tag;
                FreeAndNil(ref localObject);
                tag = (TElASN1ConstrainedTag)localObject;
                ReleaseArray(ref certBuf);
                ReleaseArray(ref basic);
            }
        }

        /// <include file='.\ElOCSPClient\TElOCSPResponse.xml' path='TElOCSPResponse/Save[@name="Buffer$StartIndex$Size"]/*'/>
        public bool Save(ref byte[] Buffer, int StartIndex, ref int Size)
        {
            bool result;

            // Two-call protocol: a short Size gets the required length written back with false
            // returned. Example: 1500 stored bytes and Size 0 yields Size 1500 and false; the
            // caller then passes a buffer with room from StartIndex.
            if (Size < unchecked((int)(LengthOf(FData))))
            {
                Size = unchecked((int)(LengthOf(FData)));
                result = false;
            }
            else
            {
                // On success Size is set to the exact number of bytes copied, which may be less
                // than the caller's capacity.
                Size = unchecked((int)(LengthOf(FData)));
                SBMove(FData, 0, Buffer, StartIndex, Size);
                result = true;
            }

            return result;
        }

        /// <include file='.\ElOCSPClient\TElOCSPResponse.xml' path='TElOCSPResponse/SaveBasic/*'/>
        public bool SaveBasic(ref byte[] Buffer, int StartIndex, ref int Size)
        {
            bool result;

            if (Size < unchecked((int)(LengthOf(FDataBasic))))
            {
                Size = unchecked((int)(LengthOf(FDataBasic)));
                result = false;
            }
            else
            {
                Size = unchecked((int)(LengthOf(FDataBasic)));
                SBMove(FDataBasic, 0, Buffer, StartIndex, Size);
                result = true;
            }

            return result;
        }

        /// <include file='.\ElOCSPClient\TElOCSPResponse.xml' path='TElOCSPResponse/SaveFull/*'/>
        public bool SaveFull(ref byte[] Buffer, int StartIndex, ref int Size)
        {
	    TElASN1ConstrainedTag tag = default(TElASN1ConstrainedTag), rtag = default(TElASN1ConstrainedTag);
	    TElASN1SimpleTag stag = default(TElASN1SimpleTag);
            bool result;

            // A longer FData means an envelope was loaded, so the original bytes are already the
            // full form and are returned as-is.
            if (LengthOf(FData) > LengthOf(FDataBasic))
            {
                result = Save(ref Buffer, StartIndex, ref Size);
                return result;
            }

            // The capacity check asks for the basic length plus 128 bytes of room for the wrapper
            // headers. Example: a 1000-byte basic response requires Size of at least 1128.
            int fullSize = unchecked((int)(LengthOf(FDataBasic))) + 128;

            if (Size < fullSize)
            {
                Size = fullSize;
                result = false;
                return result;
            }

            try
            {
                // Builds the envelope: a SEQUENCE holding an ENUMERATED status of byte 0 and a [0]
                // wrapper around a SEQUENCE of the basic response OID and an OCTET STRING with the
                // basic bytes.
                tag = new TElASN1ConstrainedTag();
                tag.TagId = 48;
                stag = ((TElASN1SimpleTag)(tag.GetField(tag.AddField(false))));
                stag.TagId = 10;
                stag.Content = GetByteArrayFromByte((byte)0);
                rtag = ((TElASN1ConstrainedTag)(tag.GetField(tag.AddField(true))));
                rtag.TagId = 160;
                rtag = ((TElASN1ConstrainedTag)(rtag.GetField(rtag.AddField(true))));
                rtag.TagId = 48;
                stag = ((TElASN1SimpleTag)(rtag.GetField(rtag.AddField(false))));
                stag.TagId = 6;
                stag.Content = (byte[])SB_OCSP_OID_BASIC_RESPONSE;
                stag = ((TElASN1SimpleTag)(rtag.GetField(rtag.AddField(false))));
                stag.TagId = 4;
                stag.Content = CloneArray(FDataBasic);

                // The estimate above already passed, so a failure here is reported as an internal
                // error rather than returned as false.
                if (!(tag.SaveToBuffer(ref Buffer, StartIndex, ref Size)))
                {
                    throw new EElOCSPError("Internal OCSP serialization error");
                }
                result = true;
            }
            finally
            {
                object localObject = tag;
                FreeAndNil(ref localObject);
                tag = (TElASN1ConstrainedTag)localObject;
            }

            return result;
        }

        /// <include file='.\ElOCSPClient\TElOCSPResponse.xml' path='TElOCSPResponse/EqualsTo/*'/>
        public bool EqualsTo(TElOCSPResponse OtherResponse)
        {
            bool result;

            // Compares the stored raw bytes only, not the parsed content; arrays of different
            // lengths are unequal without any byte comparison.
            if (LengthOf(FData) == LengthOf(OtherResponse.FData))
                result = CompareMem(FData, 0, OtherResponse.FData, 0, unchecked((int)(LengthOf(FData))));
            else
                result = false;
            return result;
        }

        /// <include file='.\ElOCSPClient\TElOCSPResponse.xml' path='TElOCSPResponse/EqualsToBytes/*'/>
        public bool EqualsToBytes(byte[] OtherResponse)
        {
            bool result;

            // Same byte comparison as EqualsTo, against a caller-supplied array (null counts as
            // length 0).
            if (LengthOf(FData) == LengthOf(OtherResponse))
                result = CompareMem(FData, 0, OtherResponse, 0, unchecked((int)(LengthOf(FData))));
            else
                result = false;
            return result;
        }

        /// <include file='.\ElOCSPClient\TElOCSPResponse.xml' path='TElOCSPResponse/FindResponse[@name="Cert$Issuer"]/*'/>
        public int FindResponse(TElX509Certificate Cert, TElX509Certificate Issuer = null)
        {
            int i;
            int result = -1;

            try
            {
                // Returns the index of the first matching single response, or -1 when none match.
                int stop = ResponseCount - 1;

                for (i = 0; i <= stop; i++)
                {
                    if (this[i].CertMatches(Cert, Issuer))
                    {
                        result = i;
                        break;
                    }
                }
            }
            catch (Exception E)
            {
                // When the handler returns false, the exception is swallowed and the method
                // returns -1, since result is set only on a match.
                if (DefaultExceptionHandler(E, ""))
                    throw;
            }

            return result;
        }

        /// <include file='.\ElOCSPClient\TElOCSPResponse.xml' path='TElOCSPResponse/FindResponse[@name="Signer$Issuer"]/*'/>
        public int FindResponse(TElPKCS7Issuer Signer, TElX509Certificate Issuer = null)
        {
            int i;
            int result = -1;

            try
            {
                int stop = ResponseCount - 1;

                for (i = 0; i <= stop; i++)
                {
                    if (this[i].SignerMatches(Signer, Issuer))
                    {
                        result = i;
                        break;
                    }
                }
            }
            catch (Exception E)
            {
                if (DefaultExceptionHandler(E, ""))
                    throw;
            }

            return result;
        }

        /// <include file='.\ElOCSPClient\TElOCSPResponse.xml' path='TElOCSPResponse/GetSignerCertificate/*'/>
        public TElX509Certificate GetSignerCertificate()
        {
	    TElX509Certificate signer = default(TElX509Certificate);
	    TElX509Certificate cert = default(TElX509Certificate);
            int i;
            TElX509Certificate result;

            {
                cert = null;
                // Embedded certificates are searched first; the first one that matches the
                // responder ID wins.
                int stop = FCertificates.Count - 1;

                for (i = 0; i <= stop; i++)
                {
                    signer = FCertificates[i];

                    if (IsSignerCertificate(signer))
                    {
                        cert = signer;
                        break;
                    }
                }
            }

            // The callback is asked only when no embedded certificate matched. It receives cert as
            // null and may set it.
            if (cert == null && OnCertificateNeeded != null)
            {
                {
                    TElCertificateLookup lookup = null;
                    try{
                        lookup = new SBCustomCertStorage.TElCertificateLookup(null);
                        // Criteria starts empty, and bits are added for whichever responder forms
                        // are present, so both may be set at once.
                        lookup.Criteria = 0;
			            lookup.Options = 2;

			            // The key hash form adds criterion bit 2048 together with the hash and the
			            // hash algorithm constant 28929.
			            if (LengthOf(FResponderID.FSHA1KeyHash) > 0)
			            {
				            lookup.Criteria = lookup.Criteria | 2048;
				            lookup.PublicKeyHash = FResponderID.FSHA1KeyHash;
				            lookup.PublicKeyHashAlgorithm = 28929;
			            }

			            // The name form adds criterion bit 2 and copies the responder name into
			            // the lookup.
			            if (FResponderID.Name.Count > 0)
			            {
				            lookup.Criteria = lookup.Criteria | 2;
				            lookup.SubjectRDN.Assign(FResponderID.Name);
			            }
                        OnCertificateNeeded(this, lookup, ref cert);
                    }finally{
                        // The lookup is freed right after the callback returns, so a handler must
                        // not keep a reference to it.
                        object localObject = lookup;
                        FreeAndNil(ref localObject);
                        lookup = (TElCertificateLookup)localObject;
                    }
                }
            }

            result = cert;
            return result;
        }

        /// <include file='.\ElOCSPClient\TElOCSPResponse.xml' path='TElOCSPResponse/IsSignerCertificate/*'/>
        public bool IsSignerCertificate(TElX509Certificate Certificate)
        {
            int kesiz;
            byte[] kes = null;
            TMessageDigest160 digest;
            byte[] hash;
            bool result;

            result = false;

            // Hash matching is used only for a 20-byte key hash. Any other length, including an
            // empty one, falls back to comparing the responder name with the certificate subject.
            if (LengthOf(FResponderID.FSHA1KeyHash) == 20)
            {
                kesiz = 0;
                // Size-query pattern again: learn the blob size, grow the buffer, then read the
                // blob.
                Certificate.GetPublicKeyBlob(ref kes, ref kesiz);
                SetLength(ref kes, kesiz);
                Certificate.GetPublicKeyBlob(ref kes, ref kesiz);
                SetLength(ref kes, kesiz);
                // The SHA-1 digest of the certificate's public key blob is compared with the
                // stored responder hash.
                digest = HashSHA1(kes, (uint)kesiz);
                hash = FResponderID.FSHA1KeyHash;

                if (CompareMem(DigestToByteArray160(digest), 0, hash, 0, unchecked((int)(LengthOf(hash)))))
                    result = true;
            }
            else
            if (CompareRDN(FResponderID.Name, Certificate.SubjectRDN))
                result = true;
            return result;
        }

        /// <include file='.\ElOCSPClient\TElOCSPResponse.xml' path='TElOCSPResponse/Validate[@name=""]/*'/>
        public TSBCMSSignatureValidity Validate()
        {
            TSBCMSSignatureValidity result = this.Validate(null);
            return result;
        }

        /// <include file='.\ElOCSPClient\TElOCSPResponse.xml' path='TElOCSPResponse/Validate[@name="CACertificate"]/*'/>
        public TSBCMSSignatureValidity Validate(TElX509Certificate CACertificate)
        {
	    TElX509Certificate signer = default(TElX509Certificate);
	    TElPublicKeyCryptoFactory publicKeyCryptoFactory = default(TElPublicKeyCryptoFactory);
	    TElPublicKeyCrypto publicKeyCrypto = default(TElPublicKeyCrypto);
            TSBPublicKeyVerificationResult keyVerificationResult;
            TSBCMSSignatureValidity result = TSBCMSSignatureValidity.csvGeneralFailure;

            signer = null;

            // A supplied certificate is used only if it matches the responder ID. Otherwise it is
            // ignored and the normal lookup runs.
            if (CACertificate != null && IsSignerCertificate(CACertificate))
            {
                signer = CACertificate;
            }

            if (signer == null)
            {
                signer = GetSignerCertificate();
            }

            if (signer != null)
            {
                {
                    publicKeyCryptoFactory = null;
                    try{
                        publicKeyCryptoFactory = new TElPublicKeyCryptoFactory(null);

                        // The verifier is chosen by the stored signature OID. If the factory
                        // returns null, result stays csvGeneralFailure.
                        publicKeyCrypto = publicKeyCryptoFactory.CreateInstance(FSigAlgOID);

                        if (publicKeyCrypto != null)
                        {

                            try
                            {
                                publicKeyCrypto.KeyMaterial = signer.KeyMaterial;
                                publicKeyCrypto.InputIsHash = false;
                                // InputIsHash is false, so the verifier hashes FTBS itself with
                                // the algorithm derived from FSigAlg.
                                publicKeyCrypto.HashAlgorithm = GetHashAlgorithmBySigAlgorithm(FSigAlg);

                                // For RSA, the algorithm prefix option is switched on before
                                // verifying.
                                if (publicKeyCrypto is TElRSAPublicKeyCrypto)
                                    (publicKeyCrypto as TElRSAPublicKeyCrypto).UseAlgorithmPrefix = true;
                                keyVerificationResult = publicKeyCrypto.VerifyDetached(FTBS, 0, LengthOf(FTBS), FSig, 0, LengthOf(FSig));

                                // Maps each verification outcome onto a signature validity value;
                                // any outcome not listed leaves csvGeneralFailure.
                                if(keyVerificationResult is TSBPublicKeyVerificationResult.pkvrSuccess)
                                {
                                    result = TSBCMSSignatureValidity.csvValid;
                                }else if(keyVerificationResult is TSBPublicKeyVerificationResult.pkvrInvalidSignature)
                                {
                                    result = TSBCMSSignatureValidity.csvInvalid;
                                }else if(keyVerificationResult is TSBPublicKeyVerificationResult.pkvrKeyNotFound)
                                {
                                    result = TSBCMSSignatureValidity.csvSignerNotFound;
                                }else if(keyVerificationResult is TSBPublicKeyVerificationResult.pkvrFailure)
                                {
                                    result = TSBCMSSignatureValidity.csvGeneralFailure;
                                }
                            }
                            finally
                            {
                                object localObject = publicKeyCrypto;
                                FreeAndNil(ref localObject);
                                publicKeyCrypto = (TElPublicKeyCrypto)localObject;
                            }
                        }
                    }finally{
                        object localObject = publicKeyCryptoFactory;
                        FreeAndNil(ref localObject);
                        publicKeyCryptoFactory = (TElPublicKeyCryptoFactory)localObject;
                    }
                }
            }else
            {
                // No signer could be found, either embedded or through the callback.
                result = TSBCMSSignatureValidity.csvSignerNotFound;
            }

            return result;
        }

        /// <include file='.\ElOCSPClient\TElOCSPResponse.xml' path='TElOCSPResponse/GetOCSPResponseHash/*'/>
        public byte[] GetOCSPResponseHash(int Alg)
        {
	    TElASN1ConstrainedTag nonceExt = default(TElASN1ConstrainedTag);
	    TElASN1SimpleTag oid = default(TElASN1SimpleTag), field = default(TElASN1SimpleTag);
            int i;
            byte[] buf = null;
            byte[] result;

            try
            {
                // Builds a [1] constructed element (tag 161) holding the response OID and the
                // saved response bytes, then hashes its DER with the requested algorithm.
                nonceExt = new TElASN1ConstrainedTag();
                nonceExt.TagId = 161;
                oid = ((TElASN1SimpleTag)(nonceExt.GetField(nonceExt.AddField(false))));
                oid.TagId = 6;
                oid.Content = (byte[])SB_OID_OCSP_RESPONSE;
                field = ((TElASN1SimpleTag)(nonceExt.GetField(nonceExt.AddField(false))));
                // With the header suppressed, the saved response bytes are embedded verbatim
                // rather than wrapped in another tag.
                field.WriteHeader = false;
                i = 0;
                // Save is called twice: first to learn the length (i starts at 0), then to fill
                // the grown buffer.
                Save(ref buf, 0, ref i);
                SetLength(ref buf, i);
                Save(ref buf, 0, ref i);
                SetLength(ref buf, i);
                field.Content = buf;
                ReleaseArray(ref buf);
                i = 0;
                // The same buffer variable is reused for the encoded element, again through a
                // length query and then a fill.
                nonceExt.SaveToBuffer(ref buf, ref i);
                SetLength(ref buf, i);
                nonceExt.SaveToBuffer(ref buf, ref i);
                SetLength(ref buf, i);
                // The hash covers only the first i bytes, which is exactly the encoded element.
                result = TElHashFunction.Hash(Alg, buf, 0, i);
                ReleaseArray(ref buf);
            }
            finally
            {
                object localObject = nonceExt;
                FreeAndNil(ref localObject);
                nonceExt = (TElASN1ConstrainedTag)localObject;
            }

            return result;
        }

        /// <include file='.\ElOCSPClient\TElOCSPResponse.xml' path='TElOCSPResponse/SignatureAlgorithm/*'/>
        public int SignatureAlgorithm
        { get { return FSignatureAlgorithm; } }

        /// <include file='.\ElOCSPClient\TElOCSPResponse.xml' path='TElOCSPResponse/Certificates/*'/>
        public TElMemoryCertStorage Certificates
        { get { return FCertificates; } }

        /// <include file='.\ElOCSPClient\TElOCSPResponse.xml' path='TElOCSPResponse/ResponderID/*'/>
        public TElOCSPResponderID ResponderID
        { get { return FResponderID; } }

        /// <include file='.\ElOCSPClient\TElOCSPResponse.xml' path='TElOCSPResponse/ProducedAt/*'/>
        public DateTime ProducedAt
        { get { return FProducedAt; } }

        /// <include file='.\ElOCSPClient\TElOCSPResponse.xml' path='TElOCSPResponse/Response/*'/>
        [IndexerName("Responses")]
        public TElOCSPSingleResponse this[int Index]
        { get { return GetResponse(Index); } }

        /// <include file='.\ElOCSPClient\TElOCSPResponse.xml' path='TElOCSPResponse/ResponseCount/*'/>
        public int ResponseCount
        { get { return GetResponseCount(); } }

        /// <include file='.\ElOCSPClient\TElOCSPResponse.xml' path='TElOCSPResponse/OnCertificateNeeded/*'/>
        public TSBCMSCertificateNeededEvent OnCertificateNeeded
        {
            // Read by GetSignerCertificate only; a null handler skips the external lookup.
            get { return FOnCertificateNeeded; }
            set { FOnCertificateNeeded = value; }
        }
    }
}
