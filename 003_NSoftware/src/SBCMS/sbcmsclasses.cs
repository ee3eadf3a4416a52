/*
 * Reads and writes the ASN.1 structures that reference CRLs and OCSP responses, plus two CAdES
 * signed properties. Each reference class parses a constrained tag in LoadFromTag, throwing
 * EElCMSError when the structure does not fit, and writes into a caller-supplied tag in SaveToTag.
 * The two "ID" classes each pair a TElCMSHash with an identifier. Import fills both from a live
 * CRL or OCSP response by serializing it and hashing the bytes, and the match methods repeat that
 * hash and compare the identifying fields. The property classes cache their DER value in FValue
 * and re-encode only after a setter raises FRecalculateValue, while SetValue parses incoming bytes
 * and lowers the flag.
 */
using System;
using SBUtils;
using SBStrUtils;
using SBASN1Tree;
using SBConstants;
using SBBaseClasses;
using static SBUtils.__Global;
using static SBStrUtils.__Global;
using static SBASN1Tree.__Global;
using static SBConstants.__Global;
using static SBBaseClasses.__Global;

namespace SBCMS
{
    /// <summary>
    /// Identifies one CRL by issuer name, issue time and an optional CRL number, encoded as
    /// SEQUENCE { issuer, UTCTime, INTEGER OPTIONAL }.
    /// </summary>
    public class TElCMSCRLIdentifier : TSBDisposableBase
    {
        /// <summary>
        /// Created in the constructor and freed in Destroy, so it is never null between them;
        /// Issuer exposes this same instance rather than a copy.
        /// </summary>
        protected internal SBRDN.TElRelativeDistinguishedName FIssuer;
        protected internal DateTime FTime;
        /// <summary>
        /// A value below zero means "no number": SaveToTag then omits the INTEGER. Import writes -1
        /// when the CRL lacks the CRL-number extension, while Clear and the constructor set 0.
        /// </summary>
        protected internal int FNumber;
        /// <summary>
        /// Clears first, so any field that the tag does not supply keeps its cleared default, for
        /// example a number of 0 when only two fields are present.
        /// </summary>
        protected internal void LoadFromTag(TElASN1ConstrainedTag Tag)
        {
            TElCMSCRLIdentifier _this = this;
            _this.Clear();
            // Accepts two or three fields only, with a constructed SEQUENCE for the issuer and a
            // primitive UTCTime; anything else is rejected before any field is read.
            if ((Tag.TagId != SB_ASN1_SEQUENCE) || (Tag.Count < 2) || (Tag.Count > 3) ||
                (!Tag.GetField(0).CheckType(SB_ASN1_SEQUENCE, true)) ||
                (!Tag.GetField(1).CheckType(SB_ASN1_UTCTIME, false))
            )
            {
                throw new EElCMSError(9220, "Invalid CRL Identifier");
            }


            FIssuer.LoadFromTag((TElASN1ConstrainedTag)(Tag.GetField(0)), false);
            FTime = (DateTime)(UTCTimeToDateTime(StringOfBytes(((TElASN1SimpleTag)Tag.GetField(1)).Content), false));
            // A third field that is not an INTEGER is skipped silently rather than rejected,
            // leaving FNumber at 0.
            if ((Tag.Count == 3) && (Tag.GetField(2).CheckType(SB_ASN1_INTEGER, false)))
            {
                FNumber = ASN1ReadInteger((TElASN1SimpleTag)(Tag.GetField(2)));
            }
        }

        /// <summary>
        /// Appends the fields to Tag in DER order; Tag is expected to be empty because fields are
        /// added, not replaced.
        /// </summary>
        protected internal void SaveToTag(TElASN1ConstrainedTag Tag)
        {
            Tag.TagId = (int)(SB_ASN1_SEQUENCE);
            TElASN1ConstrainedTag TempTag = (TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
            TempTag.TagId = (int)(SB_ASN1_SEQUENCE);
            FIssuer.SaveToTag(TempTag);
            TElASN1SimpleTag TempSimpleTag = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
            TempSimpleTag.TagId = (int)(SB_ASN1_UTCTIME);
            TempSimpleTag.Content = BytesOfString(DateTimeToUTCTime(FTime, false));
            // A number of 0 is still written, because only negative values are treated as absent.
            if (FNumber >= 0)
            {
                TempSimpleTag = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
                TempSimpleTag.TagId = (int)(SB_ASN1_INTEGER);
                ASN1WriteInteger(TempSimpleTag, FNumber);
            }
        }

        public TElCMSCRLIdentifier() : base()
        {
            FIssuer = new SBRDN.TElRelativeDistinguishedName();
            // OADate 0 serves as the "unset" time; CRLMatches treats a stored time equal to it as
            // matching any ThisUpdate.
            FTime = DateTimeFromOADate(0);
            FNumber = 0;
        }

        /// <summary>
        /// FreeAndNil takes an object by ref, so the field goes through a temporary and is then set
        /// back to the nulled value.
        /// </summary>
        public override void Destroy()
        {
            object TempObj = FIssuer;
            FreeAndNil(ref TempObj);
            FIssuer = (SBRDN.TElRelativeDistinguishedName)(TempObj);
            base.Destroy();
        }

        /// <summary>
        /// Resets to the same defaults as the constructor but reuses the existing issuer object
        /// instead of replacing it.
        /// </summary>
        public void Clear()
        {
            FIssuer.Clear();
            FTime = DateTimeFromOADate(0);
            FNumber = 0;
        }

        public SBRDN.TElRelativeDistinguishedName Issuer
        {
            get
            {
                return FIssuer;
            }
        }

        public DateTime Time
        {
            get
            {
                return FTime;
            }
            set
            {
                FTime = value;
            }
        }

        public int Number
        {
            get
            {
                return FNumber;
            }
            set
            {
                FNumber = value;
            }
        }
    }

    /// <summary>
    /// Combines a hash of a whole encoded CRL with its identifier, so a CRL can later be recognised
    /// both by its content and by issuer, time and number.
    /// </summary>
    public class TElCMSCRLValidatedID : TSBDisposableBase
    {
        protected internal TElCMSHash FCRLHash;
        protected internal TElCMSCRLIdentifier FCRLIdentifier;
        /// <summary>
        /// Unlike the other loaders this does not call Clear, so an identifier from an earlier load
        /// survives when the second field is absent or is not a SEQUENCE.
        /// </summary>
        protected internal void LoadFromTag(TElASN1ConstrainedTag Tag)
        {
            if ((Tag.TagId != SB_ASN1_SEQUENCE) || (Tag.Count < 1) || (Tag.Count > 2))
            {
                throw new EElCMSError(9220, "Invalid CRL validated ID");
            }
            FCRLHash.LoadFromTag(Tag.GetField(0));
            // The identifier is optional; a second field of any other type is ignored rather than
            // rejected.
            if ((Tag.Count > 1) && (Tag.GetField(1).CheckType(SB_ASN1_SEQUENCE, true)))
            {
                FCRLIdentifier.LoadFromTag((TElASN1ConstrainedTag)(Tag.GetField(1)));
            }
        }

        /// <summary>
        /// The hash is always written first; the identifier follows only when it carries an issuer.
        /// </summary>
        protected internal void SaveToTag(TElASN1ConstrainedTag Tag)
        {
            Tag.TagId = (int)(SB_ASN1_SEQUENCE);
            TElASN1ConstrainedTag TempTag = (TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
            FCRLHash.SaveToTag(TempTag);
            // An issuer with no RDN entries is taken to mean there is no identifier, so a default
            // object encodes as a one-field SEQUENCE.
            if (FCRLIdentifier.FIssuer.Count > 0)
            {
                TempTag = (TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
                FCRLIdentifier.SaveToTag(TempTag);
            }
        }

        public TElCMSCRLValidatedID() : base()
        {
            FCRLHash = new TElCMSHash();
            FCRLIdentifier = new TElCMSCRLIdentifier();
        }


        public override void Destroy()
        {
            object TempObj = FCRLHash;
            FreeAndNil(ref TempObj);
            FCRLHash = (TElCMSHash)(TempObj);
            TempObj = FCRLIdentifier;
            FreeAndNil(ref TempObj);
            FCRLIdentifier = (TElCMSCRLIdentifier)(TempObj);
            base.Destroy();
        }

        /// <summary>
        /// Fills the hash and identifier from CRL. HashAlgorithm selects the function used both
        /// here and later in CRLMatches, since the algorithm is stored with the hash.
        /// </summary>
        public void Import(SBCRL.TElAbstractCRL CRL, int HashAlgorithm = 28929)
        {
            byte[] Buffer = null;
            int Idx;
            SBHashFunction.TElHashFunction HF;


            try
            {
                FCRLHash.FHashAlgorithm = HashAlgorithm;
                FCRLHash.FHashAlgorithmParams = EmptyArray();

                // The first SaveToBuffer call runs with an empty buffer and leaves the required
                // size in Idx; after the buffer is sized, the second call fills it, and Idx then
                // bounds the bytes that are hashed.
                Idx = 0;
                CRL.SaveToBuffer(ref Buffer, ref Idx);
                SetLength(ref Buffer, Idx);
                CRL.SaveToBuffer(ref Buffer, ref Idx);


                HF = new SBHashFunction.TElHashFunction(HashAlgorithm);
                try
                {
                    HF.Update(Buffer, 0, Idx);
                    FCRLHash.FHashValue = HF.Finish();
                }
                finally
                {
                    object TempObj = HF;
                    FreeAndNil(ref TempObj);
                    HF = (SBHashFunction.TElHashFunction)(TempObj);
                }

                // The identifier is copied from the CRL rather than parsed from the encoding, so
                // it always agrees with the CRL object that was hashed.
                FCRLIdentifier.FIssuer.Assign(CRL.Issuer);
                FCRLIdentifier.FTime = CRL.ThisUpdate;

                // With no CRL-number extension the number is set to -1, so SaveToTag will leave
                // the INTEGER out.
                if ((CRL.Extensions.Included & SBCRL.__Global.crlCRLNumber) == SBCRL.__Global.crlCRLNumber)
                {
                    FCRLIdentifier.FNumber = CRL.Extensions.CRLNumber.Number;
                }
                else
                {
                    FCRLIdentifier.FNumber = -1;
                }
            }
            finally
            {
                ReleaseArray(ref Buffer);
            }

        }

        /// <summary>
        /// Returns true only if the CRL re-encodes to the stored hash and its time and number fit
        /// the identifier. Any exception that DefaultExceptionHandler does not ask to rethrow
        /// yields false.
        /// </summary>
        public bool CRLMatches(SBCRL.TElAbstractCRL CRL)
        {
            byte[] Buffer = null;
            byte[] Hash = null;
            int Idx;
            SBHashFunction.TElHashFunction HF;
            bool Result;

            try
            {
                Result = false;
                try
                {
                    // Same two-pass sizing as in Import, but the hash function is taken from the
                    // stored algorithm so that hashes computed with different functions are never
                    // compared.
                    Idx = 0;
                    CRL.SaveToBuffer(ref Buffer, ref Idx);
                    SetLength(ref Buffer, Idx);
                    CRL.SaveToBuffer(ref Buffer, ref Idx);


                    HF = new SBHashFunction.TElHashFunction(FCRLHash.FHashAlgorithm);
                    try
                    {
                        HF.Update(Buffer, 0, Idx);
                        Hash = HF.Finish();
                    }
                    finally
                    {
                        object TempObj = HF;
                        FreeAndNil(ref TempObj);
                        HF = (SBHashFunction.TElHashFunction)(TempObj);
                    }

                    // Time and number act as wildcards when left at their defaults. For example, a
                    // stored number of 0 matches a CRL numbered 7, while a stored 5 fails against
                    // 7. When the CRL has no number extension the number is not checked at all, so
                    // a stored -1 passes.
                    Result = (CompareContent(Hash, FCRLHash.FHashValue))
                    && ((FCRLIdentifier.FTime == CRL.ThisUpdate) || (FCRLIdentifier.FTime == DateTimeFromOADate(0)))
                    && (((CRL.Extensions.Included & SBCRL.__Global.crlCRLNumber) != 0) ? (FCRLIdentifier.FNumber == CRL.Extensions.CRLNumber.Number) || (FCRLIdentifier.FNumber == 0) : true);


                }
                catch (Exception E)
                {
                    // When the handler says not to rethrow, Result keeps the false set before the
                    // try, and the finally still releases both buffers.
                    if (DefaultExceptionHandler(E, ""))
                        throw;
                }

            }
            finally
            {
                ReleaseArray(ref Buffer);
                ReleaseArray(ref Hash);
            }
            return Result;
        }

        public TElCMSHash CRLHash
        {
            get
            {
                return FCRLHash;
            }
        }

        public TElCMSCRLIdentifier CRLIdentifier
        {
            get
            {
                return FCRLIdentifier;
            }
        }
    }

    /// <summary>
    /// Identifies one OCSP response by responder ID and production time, encoded as SEQUENCE {
    /// responderID, GeneralizedTime }.
    /// </summary>
    public class TElCMSOCSPIdentifier : TSBDisposableBase
    {
        protected internal SBOCSPClient.TElOCSPResponderID FResponderID;
        protected internal DateTime FTime;

        /// <summary>
        /// The responder ID is a context-tagged choice: [1] wraps a Name SEQUENCE and [2] wraps an
        /// OCTET STRING key hash.
        /// </summary>
        protected internal void LoadFromTag(TElASN1ConstrainedTag Tag)
        {
            TElASN1ConstrainedTag TempTag;
            TElASN1SimpleTag Content;

            TElCMSOCSPIdentifier _this = this;
            _this.Clear();
            if ((Tag.TagId != SB_ASN1_SEQUENCE) || (Tag.Count != 2)
                || (!Tag.GetField(0).IsConstrained)
                || (!Tag.GetField(1).CheckType(SB_ASN1_GENERALIZEDTIME, false)))
            {
                throw new EElCMSError(9221, "Invalid OCSP Identifier");
            }

            TempTag = (TElASN1ConstrainedTag)(Tag.GetField(0));
            // A choice with any other tag, or one whose inner field has the wrong type or count,
            // is accepted without error and leaves the responder ID cleared.
            if (TempTag.CheckType((int)(SB_ASN1_A0 | 1), true))
            {
                if ((TempTag.Count == 1) && (TempTag.GetField(0).CheckType(SB_ASN1_SEQUENCE, true)))
                {
                    FResponderID.Name.LoadFromTag((TElASN1ConstrainedTag)(TempTag.GetField(0)), false);
                }
            }
            else if (TempTag.CheckType((int)(SB_ASN1_A0 | 2), true))
            {
                if ((TempTag.Count == 1) && (TempTag.GetField(0).CheckType(SB_ASN1_OCTETSTRING, false)))
                {
                    FResponderID.SHA1KeyHash = ((TElASN1SimpleTag)(TempTag.GetField(0))).Content;
                }
            }

            // Unlike the CRL identifier, the time is read as GeneralizedTime; its type was already
            // checked above, so the cast holds.
            Content = (TElASN1SimpleTag)(Tag.GetField(1));
            FTime = (DateTime)(GeneralizedTimeToDateTime(StringOfBytes(Content.Content)));
        }

        /// <summary>
        /// Writes the key-hash form whenever a key hash is present, even if a name is also set;
        /// otherwise it writes the name form. Only one of the two ever reaches the encoding.
        /// </summary>
        protected internal void SaveToTag(TElASN1ConstrainedTag Tag)
        {
            TElASN1ConstrainedTag TempTag;
            TElASN1ConstrainedTag AuxTempTag;
            TElASN1SimpleTag TempSimpleTag;

            Tag.TagId = (int)(SB_ASN1_SEQUENCE);
            TempTag = (TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));

            // Length is used so that a null or empty key hash both fall through to the name
            // branch.
            if (Length(FResponderID.SHA1KeyHash) > 0)
            {
                TempTag.TagId = (int)(SB_ASN1_A0 | 2);
                TempSimpleTag = (TElASN1SimpleTag)(TempTag.GetField(TempTag.AddField(false)));
                TempSimpleTag.TagId = (int)(SB_ASN1_OCTETSTRING);
                TempSimpleTag.Content = CloneArray(FResponderID.SHA1KeyHash);
            }
            else
            {
                TempTag.TagId = (int)(SB_ASN1_A0 | 1);
                AuxTempTag = (TElASN1ConstrainedTag)(TempTag.GetField(TempTag.AddField(true)));
                FResponderID.Name.SaveToTag(AuxTempTag);
            }

            TempSimpleTag = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
            TempSimpleTag.TagId = (int)(SB_ASN1_GENERALIZEDTIME);
            TempSimpleTag.Content = BytesOfString(DateTimeToGeneralizedTime(FTime));
        }

        public TElCMSOCSPIdentifier() : base()
        {
            FResponderID = new SBOCSPClient.TElOCSPResponderID();
            FTime = DateTimeFromOADate(0);
        }

        public override void Destroy()
        {
            object TempObj = FResponderID;
            FreeAndNil(ref TempObj);
            FResponderID = (SBOCSPClient.TElOCSPResponderID)(TempObj);
            base.Destroy();
        }


        /// <summary>
        /// Copies the name and a fresh copy of the key hash into the existing responder object, so
        /// both identifiers keep separate storage afterwards.
        /// </summary>
        public void Assign(TElCMSOCSPIdentifier Source)
        {
            FResponderID.Name.Assign(Source.ResponderID.Name);
            FResponderID.SHA1KeyHash = CloneArray(Source.ResponderID.SHA1KeyHash);
            FTime = Source.FTime;
        }

        public void Clear()
        {
            FResponderID.Clear();
            FTime = DateTimeFromOADate(0);
        }

        public SBOCSPClient.TElOCSPResponderID ResponderID
        {
            get
            {
                return FResponderID;
            }
        }

        public DateTime Time
        {
            get
            {
                return FTime;
            }
            set
            {
                FTime = value;
            }
        }
    }

    /// <summary>
    /// Pairs an OCSP identifier with a hash of the encoded basic response, so a response can be
    /// recognised by both.
    /// </summary>
    public class TElCMSOCSPResponsesID : TSBDisposableBase
    {
        protected internal TElCMSOCSPIdentifier FOCSPIdentifier;
        protected internal TElCMSHash FOCSPHash;

        /// <summary>
        /// The identifier is mandatory and must be a SEQUENCE; the hash is optional, and if it is
        /// missing the hash stays cleared.
        /// </summary>
        protected internal void LoadFromTag(TElASN1ConstrainedTag Tag)
        {
            TElCMSOCSPResponsesID _this = this;
            _this.Clear();
            if ((Tag.TagId != SB_ASN1_SEQUENCE) || (Tag.Count < 1) || (Tag.Count > 2)
                || !(Tag.GetField(0).CheckType(SB_ASN1_SEQUENCE, true))
            )
            {
                throw new EElCMSError(9221, "Invalid OCSP responses ID");
            }

            FOCSPIdentifier.LoadFromTag((TElASN1ConstrainedTag)(Tag.GetField(0)));
            // The hash may arrive either as a full SEQUENCE or as a bare OCTET STRING; the second
            // form is passed through as the untyped tag. A second field of any other type is
            // ignored.
            if ((Tag.Count == 2) && (Tag.GetField(1).CheckType(SB_ASN1_SEQUENCE, true)))
            {
                FOCSPHash.LoadFromTag((TElASN1ConstrainedTag)(Tag.GetField(1)));
            }
            else if ((Tag.Count == 2) && (Tag.GetField(1).CheckType(SB_ASN1_OCTETSTRING, false)))
            {
                FOCSPHash.LoadFromTag(Tag.GetField(1));
            }
        }

        /// <summary>
        /// Always writes both fields, including a cleared hash, so the output has two fields even
        /// when the input had only one.
        /// </summary>
        protected internal void SaveToTag(TElASN1ConstrainedTag Tag)
        {
            Tag.TagId = (int)(SB_ASN1_SEQUENCE);
            TElASN1ConstrainedTag TempTag = (TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
            FOCSPIdentifier.SaveToTag(TempTag);
            TempTag = (TElASN1ConstrainedTag)(Tag.GetField(Tag.AddField(true)));
            FOCSPHash.SaveToTag(TempTag);
        }

        public TElCMSOCSPResponsesID() : base()
        {
            FOCSPIdentifier = new TElCMSOCSPIdentifier();
            FOCSPHash = new TElCMSHash();
        }


        public override void Destroy()
        {
            object TempObj = FOCSPIdentifier;
            FreeAndNil(ref TempObj);
            FOCSPIdentifier = (TElCMSOCSPIdentifier)(TempObj);
            TempObj = FOCSPHash;
            FreeAndNil(ref TempObj);
            FOCSPHash = (TElCMSHash)(TempObj);
            base.Destroy();
        }


        public void Clear()
        {
            FOCSPIdentifier.Clear();
            FOCSPHash.Clear();
        }

        /// <summary>
        /// Fills the identifier from the response's responder ID and ProducedAt time, then hashes
        /// the response's basic encoding with HashAlgorithm.
        /// </summary>
        public void Import(SBOCSPClient.TElOCSPResponse Response, int HashAlgorithm = 28929)
        {
            int Idx;
            byte[] Buffer = null;
            try
            {
                // The key hash is cloned so that later changes to the response's array do not
                // reach this object.
                FOCSPIdentifier.FResponderID.Name.Assign(Response.ResponderID.Name);
                FOCSPIdentifier.FResponderID.SHA1KeyHash = CloneArray(Response.ResponderID.SHA1KeyHash);
                FOCSPIdentifier.FTime = Response.ProducedAt;


                // SaveBasic uses the same size-then-fill pattern as SaveToBuffer, here with a
                // start offset of 0; only the basic response part is hashed, not a full response
                // wrapper.
                Idx = 0;
                Response.SaveBasic(ref Buffer, 0, ref Idx);
                SetLength(ref Buffer, Idx);
                Response.SaveBasic(ref Buffer, 0, ref Idx);


                SBHashFunction.TElHashFunction HF;
                int HA = HashAlgorithm;
                HF = new SBHashFunction.TElHashFunction(HA);
                try
                {
                    HF.Update(Buffer, 0, Idx);
                    FOCSPHash.FHashValue = HF.Finish();
                }
                finally
                {
                    object TempObj = HF;
                    FreeAndNil(ref TempObj);
                    HF = (SBHashFunction.TElHashFunction)(TempObj);
                }

                // The algorithm and its empty parameters are stored only after hashing succeeds,
                // so a failure in the hash function leaves them unchanged.
                FOCSPHash.FHashAlgorithm = HA;
                FOCSPHash.FHashAlgorithmParams = EmptyArray();
            }
            finally
            {
                ReleaseArray(ref Buffer);
            }
        }

        /// <summary>
        /// Checks the cheap fields first and hashes only when the responder name, key hash and
        /// production time all match exactly; there is no wildcard, unlike CRLMatches.
        /// </summary>
        public bool OCSPResponseMatches(SBOCSPClient.TElOCSPResponse Response)
        {
            int Idx;
            byte[] Buffer = null;
            SBHashFunction.TElHashFunction HF;
            byte[] Hash = default;
            try
            {
                // Both responder forms are compared, so a stored name-only identifier matches only
                // a response whose key hash is also empty.
                if ((SBRDN.__Global.CompareRDN(Response.ResponderID.Name, FOCSPIdentifier.FResponderID.Name))
                    && (CompareContent(Response.ResponderID.SHA1KeyHash, FOCSPIdentifier.FResponderID.SHA1KeyHash))
                    && (FOCSPIdentifier.FTime == Response.ProducedAt))
                {
                    Idx = 0;
                    Response.SaveBasic(ref Buffer, 0, ref Idx);
                    SetLength(ref Buffer, Idx);
                    Response.SaveBasic(ref Buffer, 0, ref Idx);


                    HF = new SBHashFunction.TElHashFunction(FOCSPHash.FHashAlgorithm);
                    try
                    {
                        HF.Update(Buffer, 0, Idx);
                        Hash = HF.Finish();
                    }
                    finally
                    {
                        object TempObj = HF;
                        FreeAndNil(ref TempObj);
                        HF = (SBHashFunction.TElHashFunction)(TempObj);
                    }

                    // The comparison result is taken before the finally block releases Hash and
                    // Buffer, so their release does not affect the return value.
                    return CompareContent(FOCSPHash.FHashValue, Hash);

                }

                return false;

            }
            finally
            {

                ReleaseArray(ref Buffer);
                ReleaseArray(ref Hash);
            }
        }

        public TElCMSOCSPIdentifier OCSPIdentifier
        {
            get
            {
                return FOCSPIdentifier;
            }
        }

        public TElCMSHash OCSPHash
        {
            get
            {
                return FOCSPHash;
            }
        }
    }

    #region CAdES








    /// <summary>
    /// The content-hints signed property, encoded as SEQUENCE { UTF8String description OPTIONAL,
    /// OID content type }.
    /// </summary>
    public class TElCMSContentHints : TElCMSProperty
    {
        protected internal string FContentDescription;
        protected internal byte[] FContentType;

        protected internal override byte[] GetObjectID()
        {
            byte[] Result;

            Result = (byte[])(SB_OID_CONTENT_HINTS);
            return Result;
        }

        /// <summary>
        /// Rebuilds and caches the DER only when a setter has changed a field; otherwise it returns
        /// a copy of the cached FValue, so callers never share the cached array.
        /// </summary>
        protected internal override byte[] GetValue()
        {
            TElASN1ConstrainedTag Tag;
            TElASN1SimpleTag STag;
            int I;
            byte[] Result = default;


            if (FRecalculateValue)
            {
                Tag = TElASN1ConstrainedTag.CreateInstance();
                try
                {
                    Tag.TagId = (int)(SB_ASN1_SEQUENCE);
                    // An empty description is left out rather than written as an empty UTF8String,
                    // since the field is optional.
                    if (SBStrUtils.__Global.Length(FContentDescription) > 0)
                    {
                        STag = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
                        STag.TagId = (int)(SB_ASN1_UTF8STRING);
                        STag.Content = StrToUTF8(FContentDescription);
                    }
                    STag = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
                    STag.TagId = (int)(SB_ASN1_OID);
                    STag.Content = FContentType;
                    // The first SaveToBuffer call sizes the buffer, the second fills it, and the
                    // final SetLength trims it to exactly the bytes written.
                    I = 0;
                    Tag.SaveToBuffer(ref Result, ref I);
                    SetLength(ref Result, I);
                    Tag.SaveToBuffer(ref Result, ref I);
                    SetLength(ref Result, I);
                }
                finally
                {
                    object TempObj = Tag;
                    FreeAndNil(ref TempObj);
                    Tag = (TElASN1ConstrainedTag)(TempObj);
                }

                // The cache gets its own copy, so a caller that changes the returned array does
                // not corrupt later GetValue results.
                FValue = CloneArray(Result);
            }
            else
            {
                Result = CloneArray(FValue);
            }

            return Result;
        }

        /// <summary>
        /// Parses raw DER into the fields and marks the cache current, so GetValue will return
        /// these exact bytes instead of re-encoding them.
        /// </summary>
        protected internal override void SetValue(byte[] Value)
        {
            TElASN1ConstrainedTag AuxTag;
            int I;
            TElASN1ConstrainedTag SubTag;

            // Fields are reset before parsing, so bytes that fail to parse leave an empty
            // description and content type rather than the old values.
            FContentDescription = "";
            FContentType = EmptyArray();
            base.SetValue(Value);
            AuxTag = TElASN1ConstrainedTag.CreateInstance();
            try
            {
                // Unlike the content reference, bytes that cannot be parsed raise no error; the
                // fields simply stay empty.
                if (AuxTag.LoadFromBuffer(Value))
                {
                    if ((AuxTag.Count != 1) || (!AuxTag.GetField(0).CheckType(SB_ASN1_SEQUENCE, true)))
                    {
                        throw new EElCMSError(9236, "Invalid content hints");
                    }
                    I = 0;
                    SubTag = (TElASN1ConstrainedTag)(AuxTag.GetField(0));
                    if ((I < SubTag.Count) && (SubTag.GetField(I).CheckType(SB_ASN1_UTF8STRING, false)))
                    {
                        FContentDescription = UTF8ToStr(((TElASN1SimpleTag)(SubTag.GetField(I))).Content);
                        I = I + 1;
                    }
                    if ((I < SubTag.Count) && (SubTag.GetField(I).CheckType(SB_ASN1_OID, false)))
                    {
                        FContentType = ((TElASN1SimpleTag)(SubTag.GetField(I))).Content;
                    }
                }
            }
            finally
            {
                object TempObj = AuxTag;
                FreeAndNil(ref TempObj);
                AuxTag = (TElASN1ConstrainedTag)(TempObj);
            }
            // Lowered even when parsing failed, so the base's stored value is returned as is until
            // a setter changes a field.
            FRecalculateValue = false;
        }

        /// <summary>
        /// Every change sets FRecalculateValue, so the next GetValue re-encodes instead of
        /// returning stale cached bytes.
        /// </summary>
        protected internal void SetContentDescription(string Value)
        {
            FContentDescription = Value;
            FRecalculateValue = true;
        }

        protected internal void SetContentType(byte[] Value)
        {
            FContentType = CloneArray(Value);
            FRecalculateValue = true;
        }

        public TElCMSContentHints() : base()
        {
        }

        public override void Destroy()
        {
            ReleaseString(ref FContentDescription);
            ReleaseArray(ref FContentType);
            base.Destroy();
        }

        public string ContentDescription
        {
            get
            {
                return FContentDescription;
            }
            set
            {
                TElCMSContentHints _this = this;
                _this.SetContentDescription(value);
            }
        }

        public byte[] ContentType
        {
            get
            {
                return FContentType;
            }
            set
            {
                TElCMSContentHints _this = this;
                _this.SetContentType(value);
            }
        }
    }

    /// <summary>
    /// The content-reference signed property, encoded as SEQUENCE { OID content type, OCTET STRING
    /// content identifier, OCTET STRING originator signature value }, all three required.
    /// </summary>
    public class TElCMSContentReference : TElCMSProperty
    {
        protected internal byte[] FContentType;
        protected internal byte[] FContentIdentifier;
        protected internal byte[] FOriginatorSignatureValue;

        protected internal override byte[] GetObjectID()
        {
            byte[] Result;

            Result = (byte[])(SB_OID_CONTENT_REFERENCE);
            return Result;
        }

        /// <summary>
        /// Same caching rule as the content hints: encode on demand after a change, otherwise copy
        /// FValue. All three fields are always written, in a fixed order.
        /// </summary>
        protected internal override byte[] GetValue()
        {
            TElASN1ConstrainedTag Tag;
            TElASN1SimpleTag STag;
            int I;
            byte[] Result = default;


            if (FRecalculateValue)
            {
                Tag = TElASN1ConstrainedTag.CreateInstance();
                try
                {
                    Tag.TagId = (int)(SB_ASN1_SEQUENCE);
                    STag = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
                    STag.TagId = (int)(SB_ASN1_OID);
                    STag.Content = FContentType;
                    STag = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
                    STag.TagId = (int)(SB_ASN1_OCTETSTRING);
                    STag.Content = FContentIdentifier;
                    STag = (TElASN1SimpleTag)(Tag.GetField(Tag.AddField(false)));
                    STag.TagId = (int)(SB_ASN1_OCTETSTRING);
                    STag.Content = FOriginatorSignatureValue;
                    I = 0;
                    Tag.SaveToBuffer(ref Result, ref I);
                    SetLength(ref Result, I);
                    Tag.SaveToBuffer(ref Result, ref I);
                    SetLength(ref Result, I);
                }
                finally
                {
                    object TempObj = Tag;
                    FreeAndNil(ref TempObj);
                    Tag = (TElASN1ConstrainedTag)(TempObj);
                }

                FValue = CloneArray(Result);
            }
            else
            {
                Result = CloneArray(FValue);
            }


            return Result;
        }

        /// <summary>
        /// Strict parser: it requires exactly one top-level SEQUENCE holding exactly the three
        /// typed fields, and throws error 9237 otherwise.
        /// </summary>
        protected internal override void SetValue(byte[] Value)
        {
            TElASN1ConstrainedTag AuxTag;
            TElASN1ConstrainedTag SubTag;

            // The base SetValue runs before parsing, so it has already been called even when one
            // of the checks below throws.
            base.SetValue(Value);
            AuxTag = TElASN1ConstrainedTag.CreateInstance();
            try
            {
                // Fields are not reset here, so if any check throws, the previous field values
                // remain.
                if (!AuxTag.LoadFromBuffer(Value))
                {
                    throw new EElCMSError(9237, "Invalid content reference");
                }
                if ((AuxTag.Count != 1) || (!AuxTag.GetField(0).CheckType(SB_ASN1_SEQUENCE, true)))
                {
                    throw new EElCMSError(9237, "Invalid content reference");
                }
                SubTag = (TElASN1ConstrainedTag)(AuxTag.GetField(0));
                // Field count and all three types are checked together before any field is
                // assigned, so a failure never leaves the fields partly updated.
                if ((SubTag.Count != 3) || (!SubTag.GetField(0).CheckType(SB_ASN1_OID, false)) || (!SubTag.GetField(1).CheckType(SB_ASN1_OCTETSTRING, false))
                    || (!SubTag.GetField(2).CheckType(SB_ASN1_OCTETSTRING, false)))
                {
                    throw new EElCMSError(9237, "Invalid content reference");
                }
                FContentType = ((TElASN1SimpleTag)(SubTag.GetField(0))).Content;
                FContentIdentifier = ((TElASN1SimpleTag)(SubTag.GetField(1))).Content;
                FOriginatorSignatureValue = ((TElASN1SimpleTag)(SubTag.GetField(2))).Content;
            }
            finally
            {
                object TempObj = AuxTag;
                FreeAndNil(ref TempObj);
                AuxTag = (TElASN1ConstrainedTag)(TempObj);
            }
            FRecalculateValue = false;
        }


        /// <summary>
        /// Each setter stores a copy of the input and marks the cached encoding as stale.
        /// </summary>
        protected internal void SetContentType(byte[] Value)
        {
            FContentType = CloneArray(Value);
            FRecalculateValue = true;
        }

        protected internal void SetContentIdentifier(byte[] Value)
        {
            FContentIdentifier = CloneArray(Value);
            FRecalculateValue = true;
        }

        protected internal void SetOriginatorSignatureValue(byte[] Value)
        {
            FOriginatorSignatureValue = CloneArray(Value);
            FRecalculateValue = true;
        }

        public TElCMSContentReference() : base()
        {
        }

        /// <summary>
        /// All three arrays are released together before the base class is torn down.
        /// </summary>
        public override void Destroy()
        {
            ReleaseArrays(ref FContentType, ref FContentIdentifier, ref FOriginatorSignatureValue);
            base.Destroy();
        }


        public byte[] ContentType
        {
            get
            {
                return FContentType;
            }
            set
            {
                TElCMSContentReference _this = this;
                _this.SetContentType(value);
            }
        }

        public byte[] ContentIdentifier
        {
            get
            {
                return FContentIdentifier;
            }
            set
            {
                TElCMSContentReference _this = this;
                _this.SetContentIdentifier(value);
            }
        }

        public byte[] OriginatorSignatureValue
        {
            get
            {
                return FOriginatorSignatureValue;
            }
            set
            {
                TElCMSContentReference _this = this;
                _this.SetOriginatorSignatureValue(value);
            }
        }
    }

    #endregion
}
