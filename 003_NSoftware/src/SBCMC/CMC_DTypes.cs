/*
 * Converts CMC request and response structures between objects and ASN.1 tag trees from
 * SBASN1Tree. TElPKIData and TElPKIResponse are the top-level containers. Their SaveToBuffer
 * builds an outer SEQUENCE with one child SEQUENCE per list and has each list element write itself
 * into a new child tag. Their LoadFromBuffer parses bytes, checks the field layout by position,
 * and creates one element object per child tag. TElTaggedContentInfo and TElOtherMsg are two of
 * those element types, and the containers free the elements of the expected type in Destroy. Body
 * part references use a small class hierarchy whose base throws in both directions, so only
 * TElBodyPartID and TElBodyPartPath can actually be encoded or decoded.
 */
using System;
using SBUtils;
using SBLists;
using SBASN1;
using SBASN1Tree;
using SBCMC;
using SBx509;
using SBConstants;
using SBAlgorithmIdentifier;
using SBTypes;
using SBPKCS9;
using SBPKCS10;
using SBCMSGeneral;
using SBCMS;
using SBCustomCertStorage;
using static SBUtils.__Global;
using static SBASN1.__Global;
using static SBASN1Tree.__Global;

namespace SBCMC
{
    /// <summary>
    /// This class implements TaggedContentInfo as per <see href="http://tools.ietf.org/html/rfc5272">RFC 5272</see>.
    /// </summary>
    public class TElTaggedContentInfo : SBBaseClasses.TSBDisposableBase
    {
        private uint FBodyPartId;
        /// <summary>
        /// Owned by this object: it is created in the constructor and freed in Destroy.
        /// </summary>
        private TElContentInfo FContentInfo;

        /// <summary>
        /// Creates an instance of <see cref="TElTaggedContentInfo"/> class.
        /// </summary>
        public TElTaggedContentInfo()
            : base()
        {
            FBodyPartId = 0;
            FContentInfo = new TElContentInfo();
        }

        public override void Destroy()
        {
            // FreeAndNil takes its argument by reference, so the field is copied into a local,
            // freed, and the local is written back so the field does not keep pointing at a freed
            // instance.
            object p = FContentInfo;
            FreeAndNil(ref p);
            FContentInfo = (TElContentInfo)p;
            base.Destroy();
        }

        /// <summary>
        /// Expects a constrained tag with exactly two fields: an INTEGER body part id at position 0
        /// and a constrained SEQUENCE at position 1. The SEQUENCE is handed to the owned
        /// ContentInfo to parse. Any other count or field type raises EElCertificateRequestError
        /// before either field is changed.
        /// </summary>
        public void LoadFromTag(TElASN1ConstrainedTag Tag)
        {
            if (!Tag.IsConstrained || (Tag.Count != 2) || !Tag.GetField(0).CheckType((byte)(SB_ASN1_INTEGER), false)
                || !Tag.GetField(1).CheckType((byte)(SB_ASN1_SEQUENCE), true))
                throw new EElCertificateRequestError("Invalid full PKI request data");
            FBodyPartId = (uint)(ASN1ReadInteger(Tag.GetField(0)));
            TElASN1ConstrainedTag t = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(1));
            FContentInfo.LoadFromTag(t);
        }

        /// <summary>
        /// Writes the same two-field layout, in the same order, that LoadFromTag checks, so a saved
        /// tag loads back. The tag becomes a SEQUENCE, then a primitive INTEGER child holding the
        /// id is added, then a constrained child filled by ContentInfo. Children are appended, so
        /// if Tag already has fields the result no longer has the exact two fields LoadFromTag
        /// requires.
        /// </summary>
        public void SaveToTag(TElASN1ConstrainedTag Tag)
        {
            Tag.TagId = (byte)(SB_ASN1_SEQUENCE);
            TElASN1ConstrainedTag t;
            TElASN1SimpleTag t2 = (SBASN1Tree.TElASN1SimpleTag)(Tag.GetField((int)Tag.AddField(false)));
            ASN1WriteInteger(t2, (int)(FBodyPartId));
            t = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField((int)Tag.AddField(true)));
            FContentInfo.SaveToTag(t);
        }

        /// <summary>
        /// Corresponds to the BodyPartID field of TaggedContentInfo.
        /// </summary>
        public uint BodyPartId
        {
            get
            {
                return FBodyPartId;
            }
            set
            {
                FBodyPartId = value;
            }
        }

        /// <summary>
        /// Corresponds to ContentInfo field of TaggedContentInfo.
        /// </summary>
        public TElContentInfo ContentInfo
        {
            get
            {
                return FContentInfo;
            }
            // Only the reference is replaced; Destroy later frees whatever object this property
            // holds at that time.
            set
            {
                FContentInfo = value;
            }
        }
    }

    /// <summary>
    /// This class implements OtherMsg as per <see href="http://tools.ietf.org/html/rfc5272">RFC 5272</see>.
    /// </summary>
    public class TElOtherMsg : SBBaseClasses.TSBDisposableBase
    {
        private uint FBodyPartId;
        /// <summary>
        /// Holds the Content of the OBJECT IDENTIFIER child as raw bytes, not as a parsed or dotted
        /// form.
        /// </summary>
        private byte[] FMsgType;
        /// <summary>
        /// Holds the serialized bytes of the whole third field, captured in LoadFromTag. SaveToTag
        /// parses these bytes back into a child tag.
        /// </summary>
        private byte[] FMsgValue;

        /// <summary>
        /// Requires exactly three fields: an INTEGER, then an OBJECT IDENTIFIER, then a constrained
        /// tag of any type. The third field is checked only after BodyPartId and MsgType have been
        /// stored, so a failure at that point leaves those two updated.
        /// </summary>
        protected internal void LoadFromTag(TElASN1ConstrainedTag Tag)
        {
            if (!Tag.IsConstrained || (Tag.Count != 3) || !Tag.GetField(0).CheckType((byte)(SB_ASN1_INTEGER), false)
                || !Tag.GetField(1).CheckType((byte)(SB_ASN1_OBJECT), false))
                throw new EElCertificateRequestError("Invalid full PKI request data");
            FBodyPartId = (uint)ASN1ReadInteger(Tag.GetField(0));
            FMsgType = Tag.GetField(1).Content;
            if (!Tag.GetField(2).IsConstrained)
                throw new EElCertificateRequestError("Invalid full PKI request data");
            TElASN1ConstrainedTag t = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField(2));
            // Serializes in two passes. The first SaveToBuffer call, with an empty buffer and size
            // zero, is used to learn the needed size in i. The array is then grown to i and the
            // second call writes into it. The final SetLength trims the array to the size reported
            // by the second call.
            SetLength(ref FMsgValue, 0);
            int i = 0;
            t.SaveToBuffer(ref FMsgValue, 0, ref i);
            SetLength(ref FMsgValue, i);
            t.SaveToBuffer(ref FMsgValue, 0, ref i);
            SetLength(ref FMsgValue, i);
        }

        /// <summary>
        /// Rebuilds the three-field layout LoadFromTag expects: an INTEGER id, an OBJECT IDENTIFIER
        /// whose content is MsgType, and a constrained child loaded from MsgValue. If those bytes
        /// do not parse, EElCertificateRequestError is thrown after the first two children have
        /// already been added to Tag.
        /// </summary>
        protected internal void SaveToTag(TElASN1ConstrainedTag Tag)
        {
            Tag.TagId = (byte)(SB_ASN1_SEQUENCE);
            TElASN1SimpleTag t;
            TElASN1ConstrainedTag t2;

            TElASN1SimpleTag t3 = (SBASN1Tree.TElASN1SimpleTag)(Tag.GetField((int)Tag.AddField(false)));
            ASN1WriteInteger(t3, (int)FBodyPartId);
            t = (SBASN1Tree.TElASN1SimpleTag)(Tag.GetField((int)Tag.AddField(false)));
            t.TagId = (byte)(SB_ASN1_OBJECT);
            t.Content = FMsgType;
            t2 = (SBASN1Tree.TElASN1ConstrainedTag)(Tag.GetField((int)Tag.AddField(true)));
            // WriteHeader is switched off on this child before the captured MsgValue bytes are
            // parsed into it.
            t2.WriteHeader = false;
            // A null MsgValue is passed as length 0 instead of being dereferenced.
            if (!t2.LoadFromBuffer(FMsgValue, 0, (FMsgValue != null ? FMsgValue.Length : 0)))
                throw new EElCertificateRequestError("Wrong parameters set");
        }

        /// <summary>
        /// Stores a copy, so later changes to the caller's array do not alter this message. The
        /// MsgType and MsgValue getters return the stored arrays themselves, so changes made
        /// through a returned array do alter it.
        /// </summary>
        protected internal void SetMsgType(byte[] V)
        {
            FMsgType = (byte[])(CloneArray(V));
        }
        
        protected internal void SetMsgValue(byte[] V)
        {
            FMsgValue = (byte[])(CloneArray(V));
        }
                
        /// <summary>
        /// Corresponds to BodyPartId field of OtherMsg.
        /// </summary>
        protected internal uint BodyPartId
        {
            get
            {
                return FBodyPartId;
            }
            set
            {
                FBodyPartId = value;
            }
        }
        /// <summary>
        /// Creates an instance of <see cref="TElOtherMsg"/> class.
        /// </summary>
        public TElOtherMsg()
            : base()
        {
            // The id starts at 0 and both arrays start as zero-length arrays rather than null.
            FBodyPartId = 0;
            FMsgType = new byte[] { };
            FMsgValue = new byte[] { };
        }

        public override void Destroy()
        {
            ReleaseArrays(ref FMsgType, ref FMsgValue);

            base.Destroy();
        }

        /// <summary>
        /// Corresponds to MsgType field of OtherMsg.
        /// </summary>
        public byte[] MsgType
        {
            get
            {
                return FMsgType;
            }
            set
            {
                SetMsgType(value);
            }
        }

        /// <summary>
        /// Corresponds to MsgValue field of OtherMsg.
        /// </summary>
        public byte[] MsgValue
        {
            get
            {
                return FMsgValue;
            }
            set
            {
                SetMsgValue(value);
            }
        }

    }

    /// <summary>
    /// This class implements PKIData structure as per <see href="http://tools.ietf.org/html/rfc5272">RFC 5272</see>.
    /// </summary>
    public class TElPKIData : SBBaseClasses.TSBDisposableBase
    {
        /// <summary>
        /// Each list holds element objects that this instance frees in Destroy. The properties
        /// below expose the lists themselves, so callers add and remove elements through them. Each
        /// list must contain only its documented type.
        /// </summary>
        private ArrayList FControlSequence;
        private ArrayList FReqSequence;
        private ArrayList FCMSSequence;
        private ArrayList FOtherMsgSequence;

        /// <summary>
        /// Creates an instance of <see cref="TElPKIData"/> class.
        /// </summary>
        public TElPKIData()
            :base()
        {
            FControlSequence = new ArrayList();
            FReqSequence = new ArrayList();
            FCMSSequence = new ArrayList();
            FOtherMsgSequence = new ArrayList();
        }

        /// <summary>
        /// Frees only the elements that have the type each list is meant to hold; any other object
        /// placed in a list is left as it is. The four lists themselves are then freed in the same
        /// way as the fields elsewhere in this file.
        /// </summary>
        public override void Destroy()
        {
            object p;
            int i;
            i = 0;
            while (i <= FControlSequence.Count - 1)
            {
                // FreeAndNil clears the local copy, not the list slot. The list keeps the
                // reference until the list itself is freed below.
                p = FControlSequence[i];
                if (p is TElTaggedAttribute)
                    FreeAndNil(ref p);
                i++;
            }

            i = 0;
            while (i <= FReqSequence.Count - 1)
            {
                p = FReqSequence[i];
                if (p is TElTaggedRequest)
                    FreeAndNil(ref p);
                i++;
            }

            i = 0;
            while (i <= FCMSSequence.Count - 1)
            {
                p = FCMSSequence[i];
                if (p is TElTaggedContentInfo)
                    FreeAndNil(ref p);
                i++;
            }

            i = 0;
            while (i <= FOtherMsgSequence.Count - 1)
            {
                p = FOtherMsgSequence[i];
                if (p is TElOtherMsg)
                    FreeAndNil(ref p);
                i++;
            }

            p = FControlSequence;
            FreeAndNil(ref p);
            FControlSequence = (ArrayList)p;
            p = FReqSequence;
            FreeAndNil(ref p);
            FReqSequence = (ArrayList)p;
            p = FCMSSequence;
            FreeAndNil(ref p);
            FCMSSequence = (ArrayList)p;
            p = FOtherMsgSequence;
            FreeAndNil(ref p);
            FOtherMsgSequence = (ArrayList)p;
            base.Destroy();
        }

        /// <summary>
        /// Builds a new ASN.1 tree on every call: an outer SEQUENCE with exactly four child
        /// SEQUENCEs in the order control, request, CMS, other message. LoadFromBuffer checks that
        /// same order by position. Empty lists still produce an empty child SEQUENCE, so the output
        /// always has four fields. The result and the Size update come from the tree's
        /// SaveToBuffer, and the tree is freed in the finally block whether or not encoding
        /// succeeds.
        /// </summary>
        public bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
        {
            TElASN1ConstrainedTag T = TElASN1ConstrainedTag.CreateInstance();
            try
            {
                T.TagId = (byte)SB_ASN1_SEQUENCE;

                TElASN1ConstrainedTag t1 = (SBASN1Tree.TElASN1ConstrainedTag)(T.GetField((int)T.AddField(true)));
                t1.TagId = (byte)(SB_ASN1_SEQUENCE);
                for (int i = 0; i <= FControlSequence.Count - 1; i++)
                {
                    TElASN1ConstrainedTag t = (SBASN1Tree.TElASN1ConstrainedTag)(t1.GetField((int)t1.AddField(true)));
                    // The as cast gives null for any element that is not a TElTaggedAttribute, and
                    // the SaveToTag call on the next line then throws. This is why each list must
                    // hold only its own type; the same holds for the three loops that follow.
                    TElTaggedAttribute p = FControlSequence[i] as TElTaggedAttribute;
                    p.SaveToTag(t);
                }
                t1 = (SBASN1Tree.TElASN1ConstrainedTag)(T.GetField((int)T.AddField(true)));
                t1.TagId = (byte)(SB_ASN1_SEQUENCE);
                for (int i = 0; i <= FReqSequence.Count - 1; i++)
                {
                    TElASN1ConstrainedTag t = (SBASN1Tree.TElASN1ConstrainedTag)(t1.GetField((int)t1.AddField(true)));
                    TElTaggedRequest p = FReqSequence[i] as TElTaggedRequest;
                    p.SaveToTag(t);
                }
                t1 = (SBASN1Tree.TElASN1ConstrainedTag)(T.GetField((int)T.AddField(true)));
                t1.TagId = (byte)(SB_ASN1_SEQUENCE);
                for (int i = 0; i <= FCMSSequence.Count - 1; i++)
                {
                    TElASN1ConstrainedTag t = (SBASN1Tree.TElASN1ConstrainedTag)(t1.GetField((int)t1.AddField(true)));
                    TElTaggedContentInfo p = FCMSSequence[i] as TElTaggedContentInfo;
                    p.SaveToTag(t);
                }
                t1 = (SBASN1Tree.TElASN1ConstrainedTag)(T.GetField((int)T.AddField(true)));
                t1.TagId = (byte)(SB_ASN1_SEQUENCE);
                for (int i = 0; i <= FOtherMsgSequence.Count - 1; i++)
                {
                    TElASN1ConstrainedTag t = (SBASN1Tree.TElASN1ConstrainedTag)(t1.GetField((int)t1.AddField(true)));
                    TElOtherMsg p = FOtherMsgSequence[i] as TElOtherMsg;
                    p.SaveToTag(t);
                }

                // Bytes are produced only here, after all four child sequences have been filled.
                return T.SaveToBuffer(ref Buffer, StartIndex, ref Size);
            } finally {
                object p = T;
                FreeAndNil(ref p);
               }
        }

        /// <summary>
        /// Parses Buffer and requires its first field to be a constrained SEQUENCE of exactly four
        /// constrained SEQUENCE fields; any mismatch raises EElCertificateRequestError. Parsed
        /// elements are appended to the current lists, which are not cleared first, so loading
        /// twice into one instance accumulates entries.
        /// </summary>
        public void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
        {
            TElASN1ConstrainedTag T = TElASN1ConstrainedTag.CreateInstance();
            try
            {
                if (!T.LoadFromBuffer(Buffer, StartIndex, Size))
                    throw new EElCertificateRequestError("Invalid full PKI request data");
                
                // After LoadFromBuffer, T acts as a container and the encoded PKIData is its first
                // field. An empty result, or a primitive first field, is rejected.
                if ((T.Count == 0) || (!T.GetField(0).IsConstrained))
					throw new EElCertificateRequestError("Invalid full PKI request data");
                T = (SBASN1Tree.TElASN1ConstrainedTag)(T.GetField(0));

                // All four fields must be constrained SEQUENCEs, even when empty, which matches
                // what SaveToBuffer always writes.
                if (!T.CheckType((byte)SB_ASN1_SEQUENCE, true) || (T.Count != 4) || (!T.GetField(0).CheckType((byte)SB_ASN1_SEQUENCE, true))
                    || (!T.GetField(1).CheckType((byte)SB_ASN1_SEQUENCE, true)) || (!T.GetField(2).CheckType((byte)SB_ASN1_SEQUENCE, true)) 
                    || (!T.GetField(3).CheckType((byte)SB_ASN1_SEQUENCE, true)))
						throw new EElCertificateRequestError("Invalid full PKI request data");

                TElASN1ConstrainedTag t1 = (SBASN1Tree.TElASN1ConstrainedTag)(T.GetField(0));
                for (int i = 0; i <= t1.Count - 1; i++)
                {
                    // Each element gets its own object. If the cast to a constrained tag or
                    // LoadFromTag fails, that object is freed and the exception is rethrown.
                    // Objects added for earlier elements stay in the lists, so a failed load can
                    // leave them partly filled.
                    TElTaggedAttribute o = new TElTaggedAttribute();
                    try {
                        o.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)t1.GetField(i));
                        FControlSequence.Add(o);
                    }
                    catch (Exception) {
                        object p = o;
                        FreeAndNil(ref p);
                        throw ;
                          }
                }

                t1 = (SBASN1Tree.TElASN1ConstrainedTag)(T.GetField(1));
                for (int i = 0; i <= t1.Count - 1; i++)
                {
                    // Same per-element pattern for requests. A failure here leaves every control
                    // attribute loaded above in ControlSequence.
                    TElTaggedRequest o = new TElTaggedRequest();
                    try {
                        o.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)t1.GetField(i));
                        FReqSequence.Add(o);
                    }
                    catch (Exception) {
                        object p = o;
                        FreeAndNil(ref p);
                        throw ;
                          }
                }

                t1 = (SBASN1Tree.TElASN1ConstrainedTag)(T.GetField(2));
                for (int i = 0; i <= t1.Count - 1; i++)
                {
                    // Each entry must satisfy TElTaggedContentInfo.LoadFromTag: exactly an INTEGER
                    // followed by a constrained SEQUENCE.
                    TElTaggedContentInfo o = new TElTaggedContentInfo();
                    try {
                        o.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)t1.GetField(i));
                        FCMSSequence.Add(o);
                    }
                    catch (Exception) {
                        object p = o;
                        FreeAndNil(ref p);
                        throw ;
                          }
                }

                t1 = (SBASN1Tree.TElASN1ConstrainedTag)(T.GetField(3));
                for (int i = 0; i <= t1.Count - 1; i++)
                {
                    // Each entry must satisfy TElOtherMsg.LoadFromTag's three-field check. A
                    // malformed entry aborts the whole load after the earlier entries have already
                    // been added.
                    TElOtherMsg o = new TElOtherMsg();
                    try {
                        o.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)t1.GetField(i));
                        FOtherMsgSequence.Add(o);
                    }
                    catch (Exception) {
                        object p = o;
                        FreeAndNil(ref p);
                        throw ;
                          }
                }
            }
            finally {
                object p = T;
                FreeAndNil(ref p);
             }
        }

        /// <summary>
        /// Corresponds to controlSequence field of PKIData. This collection can 
        /// contain only <see cref="TElTaggedAttribute"/> objects.
        /// </summary>
        public ArrayList ControlSequence
        {
            get
            {
                return FControlSequence;
            }
        }

        /// <summary>
        /// Corresponds to reqSequence field of PKIData. This collection can 
        /// contain only <see cref="TElTaggedRequest"/> objects.
        /// </summary>
        public ArrayList ReqSequence
        {
            get
            {
                return FReqSequence;
            }
        }

        /// <summary>
        /// Corresponds to cmsSequence field of PKIData. This collection can 
        /// contain only <see cref="TElTaggedContentInfo"/> objects.
        /// </summary>
        public ArrayList CMSSequence
        {
            get
            {
                return FCMSSequence;
            }
        }

        /// <summary>
        /// Corresponds to otherMsgSequence field of PKIData. This collection can 
        /// contain only <see cref="TElOtherMsg"/> objects.
        /// </summary>
        public ArrayList OtherMsgSequence
        {
            get
            {
                return FOtherMsgSequence;
            }
        }
    }

    /// <summary>
    /// This class implements PKIResponse as per <see href="http://tools.ietf.org/html/rfc5272">RFC 5272</see>.
    /// </summary>
    public class TElPKIResponse: SBBaseClasses.TSBDisposableBase
    {
        /// <summary>
        /// Same ownership rules as TElPKIData, but there is no request list, so there are three
        /// lists instead of four.
        /// </summary>
        private ArrayList FControlSequence;
        private ArrayList FCMSSequence;
        private ArrayList FOtherMsgSequence;

        /// <summary>
        /// Creates an instance of <see cref="TElPKIResponse"/> class.
        /// </summary>
        public TElPKIResponse()
        :base()
        {
            FControlSequence = new ArrayList();
            FCMSSequence = new ArrayList();
            FOtherMsgSequence = new ArrayList();
        }

        /// <summary>
        /// Follows the same rule as TElPKIData.Destroy: only elements of each list's expected type
        /// are freed, and then the lists themselves.
        /// </summary>
        public override void Destroy()
        {
            object p;
            int i;
            i = 0;
            while (i <= FControlSequence.Count - 1)
            {
                p = FControlSequence[i];
                if (p is TElTaggedAttribute)
                    FreeAndNil(ref p);
                i++;
            }

            i = 0;
            while (i <= FCMSSequence.Count - 1)
            {
                p = FCMSSequence[i];
                if (p is TElTaggedContentInfo)
                    FreeAndNil(ref p);
                i++;
            }

            i = 0;
            while (i <= FOtherMsgSequence.Count - 1)
            {
                p = FOtherMsgSequence[i];
                if (p is TElOtherMsg)
                    FreeAndNil(ref p);
                i++;
            }

            p = FControlSequence;
            FreeAndNil(ref p);
            FControlSequence = (ArrayList)p;
            p = FCMSSequence;
            FreeAndNil(ref p);
            FCMSSequence = (ArrayList)p;
            p = FOtherMsgSequence;
            FreeAndNil(ref p);
            FOtherMsgSequence = (ArrayList)p;
            base.Destroy();
        }

        /// <summary>
        /// Encodes like TElPKIData.SaveToBuffer but with three child SEQUENCEs: control, CMS, other
        /// message. For example, one control attribute and two empty lists encode as SEQUENCE {
        /// SEQUENCE { attribute }, SEQUENCE { }, SEQUENCE { } }.
        /// </summary>
        public bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
        {
            TElASN1ConstrainedTag T = TElASN1ConstrainedTag.CreateInstance();
            try
            {
                T.TagId = (byte)SB_ASN1_SEQUENCE;

                TElASN1ConstrainedTag t1 = (SBASN1Tree.TElASN1ConstrainedTag)(T.GetField((int)T.AddField(true)));
                t1.TagId = (byte)(SB_ASN1_SEQUENCE);
                for (int i = 0; i <= FControlSequence.Count - 1; i++)
                {
                    TElASN1ConstrainedTag t = (SBASN1Tree.TElASN1ConstrainedTag)(t1.GetField((int)t1.AddField(true)));
                    TElTaggedAttribute p = FControlSequence[i] as TElTaggedAttribute;
                    p.SaveToTag(t);
                }
                t1 = (SBASN1Tree.TElASN1ConstrainedTag)(T.GetField((int)T.AddField(true)));
                t1.TagId = (byte)(SB_ASN1_SEQUENCE);
                for (int i = 0; i <= FCMSSequence.Count - 1; i++)
                {
                    TElASN1ConstrainedTag t = (SBASN1Tree.TElASN1ConstrainedTag)(t1.GetField((int)t1.AddField(true)));
                    TElTaggedContentInfo p = FCMSSequence[i] as TElTaggedContentInfo;
                    p.SaveToTag(t);
                }
                t1 = (SBASN1Tree.TElASN1ConstrainedTag)(T.GetField((int)T.AddField(true)));
                t1.TagId = (byte)(SB_ASN1_SEQUENCE);
                for (int i = 0; i <= FOtherMsgSequence.Count - 1; i++)
                {
                    TElASN1ConstrainedTag t = (SBASN1Tree.TElASN1ConstrainedTag)(t1.GetField((int)t1.AddField(true)));
                    TElOtherMsg p = FOtherMsgSequence[i] as TElOtherMsg;
                    p.SaveToTag(t);
                }

                return T.SaveToBuffer(ref Buffer, StartIndex, ref Size);
            } finally {
                object p = T;
                FreeAndNil(ref p);
               }
        }

        /// <summary>
        /// Requires exactly three constrained SEQUENCE fields under the first parsed field. The
        /// rest mirrors TElPKIData.LoadFromBuffer: it appends to the current lists without clearing
        /// them, and keeps earlier elements when a later one fails.
        /// </summary>
        public void LoadFromBuffer(byte[] Buffer, int StartIndex, int Size)
        {
            TElASN1ConstrainedTag T = TElASN1ConstrainedTag.CreateInstance();
            TElTaggedAttribute o1;
            TElTaggedContentInfo o2;
            TElOtherMsg o3;
            object p;
            try
            {
                if (!T.LoadFromBuffer(Buffer, StartIndex, Size))
                    throw new EElCertificateRequestError("Invalid full PKI request data");
                if ((T.Count == 0) || (!T.GetField(0).IsConstrained))
					throw new EElCertificateRequestError("Invalid full PKI request data");
                T = (SBASN1Tree.TElASN1ConstrainedTag)(T.GetField(0));

                if (!T.CheckType((byte)SB_ASN1_SEQUENCE, true) || (T.Count != 3) || (!T.GetField(0).CheckType((byte)SB_ASN1_SEQUENCE, true))
                    || (!T.GetField(1).CheckType((byte)SB_ASN1_SEQUENCE, true)) || (!T.GetField(2).CheckType((byte)SB_ASN1_SEQUENCE, true)))
						throw new EElCertificateRequestError("Invalid full PKI request data");
                var t1 = (T.GetField(0));
                for (int i = 0; i <= t1.Count - 1; i++)
                {
                    // Each attribute object is freed and the exception rethrown if its tag is not
                    // constrained or does not parse.
                    o1 = new TElTaggedAttribute();
                    try
                    {
                        o1.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)t1.GetField(i));
                        FControlSequence.Add(o1);
                    }
                    catch (Exception) {
                        p = o1;
                        FreeAndNil(ref p);
                        throw ;
                          }
                }

                t1 = (T.GetField(1));
                for (int i = 0; i <= t1.Count - 1; i++)
                {
                    o2 = new TElTaggedContentInfo();
                    try
                    {
                        o2.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)t1.GetField(i));
                        FCMSSequence.Add(o2);
                    }
                    catch (Exception) {
                        p = o2;
                        FreeAndNil(ref p);
                        throw ;
                          }
                }

                t1 = (T.GetField(2));
                for (int i = 0; i <= t1.Count - 1; i++)
                {
                    o3 = new TElOtherMsg();
                    try
                    {
                        o3.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)t1.GetField(i));
                        FOtherMsgSequence.Add(o3);
                    }
                    catch (Exception) {
                        p = o3;
                        FreeAndNil(ref p);
                        throw ;
                          }
                }
            }
            finally {
                p = T;
                FreeAndNil(ref p);
             }
        }

        /// <summary>
        /// Corresponds to controlSequence field of PKIResponse. This collection can 
        /// contain only <see cref="TElTaggedAttribute"/> objects.
        /// </summary>
        public ArrayList ControlSequence
        {
            get
            {
                return FControlSequence;
            }
        }

        /// <summary>
        /// Corresponds to cmsSequence field of PKIResponse. This collection can 
        /// contain only <see cref="TElTaggedContentInfo"/> objects
        /// </summary>
        public ArrayList CMSSequence
        {
            get
            {
                return FCMSSequence;
            }
        }

        /// <summary>
        /// Corresponds to otherMsgSequence field of PKIResponse. This colection can 
        /// contain only <see cref="TElOtherMsg"/> objects
        /// </summary>
        public ArrayList OtherMsgSequence
        {
            get
            {
                return FOtherMsgSequence;
            }
        }
    }

    /// <summary>
    /// This class represents PendInfo as per <see href="http://tools.ietf.org/html/rfc5272">RFC 5272</see>.
    /// </summary>
    public class TElPendInfo : SBBaseClasses.TSBDisposableBase
    {

        /// <summary>
        /// The constructor does not set this field, so it stays null until a token is assigned. The
        /// setter stores a copy of the caller's array.
        /// </summary>
        protected internal byte[] FPendToken;
        /// <summary>
        /// Holds default(DateTime), which is DateTime.MinValue, until a time is assigned.
        /// </summary>
        protected internal DateTime FPendTime;
        /// <summary>
        /// Returns the stored array itself, not a copy, so changes made to the returned array
        /// affect this object.
        /// </summary>
        private byte[] GetPendToken()
        {
            byte[] Result = FPendToken;
            return Result;
        }
        private void SetPendToken(byte[] Value)
        {
            FPendToken = (byte[])(CloneArray(Value));
        }
        
        private DateTime GetPendTime()
        {
            DateTime Result = FPendTime;
            return Result;
        }
        private void SetPendTime(DateTime Value)
        {
            FPendTime = Value;
        }



        /// <summary>
        /// Only the token array needs releasing, because the time is a value type.
        /// </summary>
        public override void Destroy()
        {
            ReleaseArray(ref FPendToken);
            base.Destroy();
        }
        
        /// <summary>
        /// Corresponds to the pendToken field of PendInfo.
        /// </summary>
        public byte[] PendToken
        {
            get
            {
                return GetPendToken();
            }
            set
            {
                SetPendToken(value);
            }
        }
        /// <summary>
        /// Corresponds to the pendTime field of PendInfo.
        /// </summary>
        public DateTime PendTime
        {
            get
            {
                return GetPendTime();
            }
            set
            {
                SetPendTime(value);
            }
        }
        /// <summary>
        /// Creates an instance of <see cref="TElPendInfo"/> class.
        /// </summary>
        public TElPendInfo() : base() 
        {
        }
    }

    /// <summary>
    /// Class that implements BodyPartReference as per <see href="http://tools.ietf.org/html/rfc5272">RFC 5272</see>.
    /// </summary>
    public class TElBodyPartReference : SBBaseClasses.TSBDisposableBase
    {

        /// <summary>
        /// Both base implementations always throw. TElBodyPartID and TElBodyPartPath override them,
        /// so a plain TElBodyPartReference can be neither encoded nor decoded.
        /// </summary>
        protected internal virtual void SaveToTag(TElASN1CustomTag Tag)
        {
            throw new EElCertificateRequestError("Not implemented");
        }

        protected internal virtual void LoadFromTag(TElASN1CustomTag Tag)
        {
            throw new EElCertificateRequestError("Not implemented");
        }

        /// <summary>
        /// Creates an instance of <see cref="TElBodyPartReference"/> class.
        /// </summary>
        public TElBodyPartReference() : base() { }

    }

    /// <summary>
    /// This class implements BodyPartID as per <see href="http://tools.ietf.org/html/rfc5272">RFC 5272</see>.
    /// </summary>
    public class TElBodyPartID : TElBodyPartReference
    {

        /// <summary>
        /// A signed int, unlike the uint body part ids kept by TElTaggedContentInfo and
        /// TElOtherMsg.
        /// </summary>
        private int FBodyPartID;
        private int GetBodyPartID()
        {
            int Result = FBodyPartID;
            return Result;
        }
        private void SetBodyPartID(int Value)
        {
            FBodyPartID = Value;
        }

        /// <summary>
        /// A null Tag is rejected with EElCertificateRequestError. A non-null tag must be a
        /// TElASN1SimpleTag, otherwise the cast throws InvalidCastException instead. The id is
        /// written as a single INTEGER.
        /// </summary>
        protected internal override void SaveToTag(TElASN1CustomTag Tag)
        {
            if (Tag != null)
            {
                ASN1WriteInteger((SBASN1Tree.TElASN1SimpleTag)Tag, FBodyPartID);
            }
            else
                throw new SBPKCS10.EElCertificateRequestError("Wrong ASN.1 tag type");
        }

        /// <summary>
        /// Only a null tag is rejected. The tag is read through ASN1ReadInteger, so the caller must
        /// pass the INTEGER tag itself.
        /// </summary>
        protected internal override void LoadFromTag(TElASN1CustomTag Tag)
        {
            if (Tag != null)
            {
                FBodyPartID = (int)(ASN1ReadInteger(Tag));
            }
            else
                throw new SBPKCS10.EElCertificateRequestError("Wrong ASN.1 tag type");
        }

        /// <summary>
        /// Creates an instance of <see cref="TElBodyPartID"/> class.
        /// </summary>
        public TElBodyPartID() : base()
        {
            FBodyPartID = 0;
        }

        /// <summary>
        /// Creates an instance of <see cref="TElBodyPartID"/> class.
        /// </summary>
        public TElBodyPartID(int Value) : base()
        {
            FBodyPartID = Value;
        }

        public override void Destroy()
        {
            base.Destroy();
        }
        
        /// <summary>
        /// Corresponds to the BodyPartID field.
        /// </summary>
        public int BodyPartID
        {
            get
            {
                return GetBodyPartID();
            }
            set
            {
                SetBodyPartID(value);
            }
        }
    }

    /// <summary>
    /// This class implements BodyPartPath as per <see href="http://tools.ietf.org/html/rfc5272">RFC 5272</see>.
    /// </summary>
    public class TElBodyPartPath : TElBodyPartReference
    {

        /// <summary>
        /// An ordered list of body part ids forming a path. SaveToTag refuses to write it while it
        /// is empty.
        /// </summary>
        private int[] FBodyPartPath;
        private int[] GetBodyPartPath()
        {
            int[] Result = FBodyPartPath;
            return Result;
        }
        /// <summary>
        /// Stores a copy of the caller's array. The getter returns the stored array itself.
        /// </summary>
        private void SetBodyPartPath(int[] Value)
        {
            FBodyPartPath = (int[])(CloneArray(Value));
        }

        /// <summary>
        /// Requires at least one element, and Tag must be a TElASN1ConstrainedTag. The tag becomes
        /// a SEQUENCE with one INTEGER child per element, in array order. For example, a path of
        /// {2, 5} gives SEQUENCE { INTEGER 2, INTEGER 5 }.
        /// </summary>
        protected internal override void SaveToTag(TElASN1CustomTag Tag)
        {
            if ((FBodyPartPath != null ? FBodyPartPath.Length : 0) == 0 ) {
                throw new SBPKCS10.EElCertificateRequestError("BodyPartPath property should contain at least one value");
            }
            if (Tag != null)
            {
                TElASN1ConstrainedTag t = (TElASN1ConstrainedTag)(Tag);
                t.TagId = (byte)(SB_ASN1_SEQUENCE);
                for (int i = 0; i <= (FBodyPartPath != null ? FBodyPartPath.Length : 0) - 1; i++)
                {
                    TElASN1SimpleTag t2 = (SBASN1Tree.TElASN1SimpleTag)(t.GetField((int)t.AddField(false)));
                    ASN1WriteInteger(t2, FBodyPartPath[i]);
                }
            }
            else
                throw new SBPKCS10.EElCertificateRequestError("Wrong ASN.1 tag type");
        }

        /// <summary>
        /// Resizes the path to the number of children and reads each child as an INTEGER,
        /// overwriting earlier values rather than appending. Every child must be a simple tag,
        /// otherwise the cast throws. An empty SEQUENCE loads as an empty path, which SaveToTag
        /// would then reject.
        /// </summary>
        protected internal override void LoadFromTag(TElASN1CustomTag Tag)
        {
            if (Tag != null)
            {
                TElASN1ConstrainedTag t = (TElASN1ConstrainedTag)(Tag);
                SetLength(ref FBodyPartPath, t.Count);
                for (int i = 0; i <= t.Count - 1; i++)
                {
                    TElASN1SimpleTag t2 = (SBASN1Tree.TElASN1SimpleTag)(t.GetField(i));
                    FBodyPartPath[i] = (int)(ASN1ReadInteger(t2));
                }
            }
            else
                throw new SBPKCS10.EElCertificateRequestError("Wrong ASN.1 tag type");
        }

        /// <summary>
        /// Creates an instance of <see cref="TElBodyPartPath"/> class.
        /// </summary>
        public TElBodyPartPath()
        {
            // Starts with a zero-length path, so SaveToTag throws until a path is assigned.
            SetLength(ref FBodyPartPath, 0);
        }

        /// <summary>
        /// Creates an instance of <see cref="TElBodyPartPath"/> class.
        /// </summary>
        public TElBodyPartPath(int[] Value)
        {
            // Keeps the caller's array itself, unlike the BodyPartPath setter, which copies. Later
            // changes to that array therefore show through in this object.
            FBodyPartPath = Value;
        }

        public override void Destroy()
        {
            // The path array is the only data this class adds that needs releasing.
            ReleaseArray(ref FBodyPartPath);

            base.Destroy();
        }

        /// <summary>
        /// Corresponds to the BodyPartPath field.
        /// </summary>
        public int[] BodyPartPath
        {
            get
            {
                return GetBodyPartPath();
            }
            set
            {
                SetBodyPartPath(value);
            }
        }
    }


}
