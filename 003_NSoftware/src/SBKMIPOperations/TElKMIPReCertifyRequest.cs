/*
 * Holds a re-certify request batch item and converts it to and from a TElKMIPNode tree. The item
 * has an optional unique identifier, certificate request type, certificate request bytes, offset
 * and template attribute. Its structure and flow match the certify request, with the offset as one
 * more optional integer. SaveToNode checks IsSet, lets the base write its part and adds a payload
 * node holding only the filled fields. LoadFromNode clears the object, finds the payload through
 * BaseLoadFromNode, reads its children by tag and reports problems through ParsingError.
 */
using SBKMIPOperations;
namespace SBKMIPOperations {
    using System;
    using SBConstants;
    using SBUtils;
    using SBSystem;
    using SBKMIPAttributes;
    using SBKMIPCommon;
    using SBKMIPConstants;
    using SBKMIPEncodingCommon;
    using SBKMIPGenericLifecycle;
    using SBKMIPKeys;
    using SBKMIPProtocol;
    using SBKMIPQuery;
    using SBKMIPServer;
    using SBKMIPTemplateManagement;
    using SBKMIPProtocol.Lib;
    using SecureBlackbox.Properties;

    public class TElKMIPReCertifyRequest : TElKMIPRequestBatchItem
    {
        protected internal string FUniqueIdentifier;
        protected internal int FCertificateRequestType;
        protected internal byte[] FCertificateRequest;
        /// <summary>
        /// Zero means no offset. SaveToNode writes the field only when it is greater than 0, so a
        /// negative value is dropped as well.
        /// </summary>
        protected internal int FOffset;
        protected internal SBKMIPAttributes.TElKMIPTemplateAttribute FTemplateAttribute;
        /// <summary>
        /// Accepts 1 through 4 and throws EElKMIPError otherwise, leaving the field unchanged. The
        /// value 0, set by the constructor and Clear, marks the type as absent.
        /// </summary>
        protected internal void SetCertificateRequestType(int Value)
        {
            int __inArg0;
            __inArg0 = Value;
            if ((__inArg0 >= 1 && __inArg0 <= 4))
            {
                this.FCertificateRequestType = Value;
            }
            else
            {
                throw new SBKMIPConstants.EElKMIPError("Unknown Certificate Request Type");
            }
        }

        /// <summary>
        /// Shared by the CertificateRequest setter and Assign; the bytes pass through CloneArray.
        /// </summary>
        protected internal void SetCertificateRequest(byte[] Value)
        {
            this.FCertificateRequest = SBUtils.__Global.CloneArray(Value);
        }

        /// <summary>
        /// Resets all five payload fields to their unset values before a load, so nothing from an
        /// earlier message carries over. The template object is emptied, not replaced.
        /// </summary>
        protected internal override void Clear()
        {
            base.Clear();
            this.FCertificateRequestType = 0;
            this.FOffset = 0;
            this.FUniqueIdentifier = "";
            this.FCertificateRequest = SBUtils.__Global.EmptyArray();
            this.FTemplateAttribute.Clear();
        }

        /// <summary>
        /// Passes the fixed value 7 and the optional UniqueID to the base. FCertificateRequest
        /// starts as null, which IsSet and SaveToNode handle like an empty array.
        /// </summary>
        public TElKMIPReCertifyRequest(string UniqueIdentifier = "", byte[] UniqueID = null) : base(7, UniqueID)
        {
            this.FUniqueIdentifier = UniqueIdentifier;
            this.FCertificateRequestType = 0;
            this.FOffset = 0;
            this.FTemplateAttribute = new SBKMIPAttributes.TElKMIPTemplateAttribute();
        }

        /// <summary>
        /// The template attribute passes through an object local for FreeAndNil's by-reference
        /// parameter and ends up null; then the base releases its own state.
        /// </summary>
        public override void Destroy()
        {
            object localref_FTemplateAttribute = this.FTemplateAttribute;
            SBUtils.__Global.FreeAndNil(ref localref_FTemplateAttribute);
            this.FTemplateAttribute = (SBKMIPAttributes.TElKMIPTemplateAttribute)localref_FTemplateAttribute;
            base.Destroy();
        }

        /// <summary>
        /// Offset and identifier play no part here; only request bytes without a type make the item
        /// invalid. Examples: 120 bytes with type 0 gives false, 120 bytes with type 1 gives true,
        /// and no bytes gives whatever base.IsSet() gives.
        /// </summary>
        public override bool IsSet()
        {
            bool result;
            result = base.IsSet() && (this.FCertificateRequest == null || this.FCertificateRequest.Length == 0 || (this.FCertificateRequest.Length > 0 && this.FCertificateRequestType > 0));
            return result;
        }

        public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
        {
            int I;
            if (!this.IsSet())
            {
                // Throwing here leaves ANode untouched when the item is inconsistent.
                throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
            }

            base.SaveToNode(ANode);
            // Children are appended under the payload in this order: identifier, type, request,
            // offset, template, each only if set.
            I = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
            if (this.FUniqueIdentifier != "")
            {
                ANode[I].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, (byte)7, this.FUniqueIdentifier));
            }

            if (this.FCertificateRequestType > 0)
            {
                ANode[I].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CERTIFICATE_REQUEST_TYPE, (byte)5, this.FCertificateRequestType));
            }

            if (this.FCertificateRequest != null && this.FCertificateRequest.Length > 0)
            {
                ANode[I].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CERTIFICATE_REQUEST, (byte)8, this.FCertificateRequest));
            }

            // An offset of 0 or below is omitted. For example, Offset -5 writes no OFFSET node, so
            // a later load reads it back as 0.
            if (this.FOffset > 0)
            {
                ANode[I].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OFFSET, (byte)10, this.FOffset));
            }

            if (this.FTemplateAttribute.IsSet())
            {
                // The template writes into an empty child that is attached first and then looked
                // up by the returned index.
                this.FTemplateAttribute.SaveToNode(ANode[I][ANode[I].AddChildNode(null)]);
            }
        }

        /// <summary>
        /// Tags may come in any order. A repeated tag is reported as a duplicate, and if
        /// ParsingError returns, the later value replaces the earlier one. Unknown tags are
        /// reported and skipped.
        /// </summary>
        public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
        {
            int I, J;
            bool HasUniqueIdentifier;
            bool HasCertType;
            bool HasCertificateRequest;
            bool HasOffset;
            bool HasTemplateAttribute;
            HasUniqueIdentifier = false;
            HasCertType = false;
            HasCertificateRequest = false;
            HasOffset = false;
            HasTemplateAttribute = false;
            if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
            {
                this.Clear();
                // J locates the payload child, or is -1 when the base loader found none.
                J = this.BaseLoadFromNode(ANode);
                if (J > -1)
                {
                    {
                        SBKMIPEncodingCommon.TElKMIPNode __withtemp0 = ANode[J];
                        for (I = 0; I <= __withtemp0.ChildNodesCount - 1; I++)
                        {
                            if (SBUtils.__Global.CompareContent(__withtemp0[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
                            {
                                if (HasUniqueIdentifier)
                                {
                                    SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref this.FLoadResult, ref this.FLoadErrorMessage);
                                }
                                else
                                {
                                    HasUniqueIdentifier = true;
                                }

                                this.FUniqueIdentifier = __withtemp0[I].ValueAsString;
                            }
                            else if (SBUtils.__Global.CompareContent(__withtemp0[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CERTIFICATE_REQUEST_TYPE))
                            {
                                if (HasCertType)
                                {
                                    SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref this.FLoadResult, ref this.FLoadErrorMessage);
                                }
                                else
                                {
                                    HasCertType = true;
                                }

                                // Kept even when out of range, because the 1..4 check comes after
                                // the assignment.
                                this.FCertificateRequestType = __withtemp0[I].ValueAsInteger;
                                if (!(this.FCertificateRequestType >= 1 && this.FCertificateRequestType <= 4))
                                {
                                    SBKMIPCommon.__Global.ParsingError(4, "Unknown Certificate Request Type", LiberalMode, ref this.FLoadResult, ref this.FLoadErrorMessage);
                                }
                            }
                            else if (SBUtils.__Global.CompareContent(__withtemp0[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CERTIFICATE_REQUEST))
                            {
                                if (HasCertificateRequest)
                                {
                                    SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref this.FLoadResult, ref this.FLoadErrorMessage);
                                }
                                else
                                {
                                    HasCertificateRequest = true;
                                }

                                this.FCertificateRequest = __withtemp0[I].ValueAsByteArray;
                            }
                            else if (SBUtils.__Global.CompareContent(__withtemp0[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OFFSET))
                            {
                                if (HasOffset)
                                {
                                    SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref this.FLoadResult, ref this.FLoadErrorMessage);
                                }
                                else
                                {
                                    HasOffset = true;
                                }

                                // Taken as read, with no range check. A zero or negative offset
                                // loads, but SaveToNode does not write it back.
                                this.FOffset = __withtemp0[I].ValueAsInteger;
                            }
                            else if (SBUtils.__Global.CompareContent(__withtemp0[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_TEMPLATE_ATTRIBUTE))
                            {
                                if (HasTemplateAttribute)
                                {
                                    SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref this.FLoadResult, ref this.FLoadErrorMessage);
                                }
                                else
                                {
                                    HasTemplateAttribute = true;
                                }

                                // Failures inside the template loader are reported through
                                // ParsingError instead of leaving this method.
                                try
                                {
                                    this.FTemplateAttribute.LoadFromNode(__withtemp0[I]);
                                }
                                catch (Exception E)
                                {
                                    SBKMIPCommon.__Global.ParsingError(5, "Invalid Attribute", LiberalMode, ref this.FLoadResult, ref this.FLoadErrorMessage);
                                }
                            }
                            else
                            {
                                SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref this.FLoadResult, ref this.FLoadErrorMessage);
                            }
                        }
                    }
                }
                else
                {
                    SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref this.FLoadResult, ref this.FLoadErrorMessage);
                }

                // Applies the cross-field rule of IsSet after all tags are read, so request bytes
                // with no type tag are reported here.
                if (!this.IsSet())
                {
                    SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref this.FLoadResult, ref this.FLoadErrorMessage);
                }
            }
            else
            {
                SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref this.FLoadResult, ref this.FLoadErrorMessage);
            }
        }

        /// <summary>
        /// Only another TElKMIPReCertifyRequest is accepted. Type and offset are copied straight
        /// into the fields, bypassing the type range check. The request bytes go through
        /// SetCertificateRequest and the template through its own Assign.
        /// </summary>
        public override void Assign(TElKMIPRequestBatchItem Source)
        {
            if (!(Source is TElKMIPReCertifyRequest))
            {
                throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
            }

            base.Assign(Source);
            this.FUniqueIdentifier = (Source as TElKMIPReCertifyRequest).UniqueIdentifier;
            this.FCertificateRequestType = (Source as TElKMIPReCertifyRequest).CertificateRequestType;
            this.SetCertificateRequest((Source as TElKMIPReCertifyRequest).CertificateRequest);
            this.FOffset = (Source as TElKMIPReCertifyRequest).Offset;
            this.FTemplateAttribute.Assign((Source as TElKMIPReCertifyRequest).TemplateAttribute);
        }
        public string UniqueIdentifier
        {
            get
            {
                return this.FUniqueIdentifier;
            }

            set
            {
                this.FUniqueIdentifier = value;
            }
        }

        public int CertificateRequestType
        {
            get
            {
                return this.FCertificateRequestType;
            }

            set
            {
                this.SetCertificateRequestType(value);
            }
        }

        public byte[] CertificateRequest
        {
            get
            {
                return this.FCertificateRequest;
            }

            set
            {
                this.SetCertificateRequest(value);
            }
        }

        /// <summary>
        /// Settable without validation; SaveToNode writes only values greater than 0.
        /// </summary>
        public int Offset
        {
            get
            {
                return this.FOffset;
            }

            set
            {
                this.FOffset = value;
            }
        }

        /// <summary>
        /// Read-only: the owned template object is edited in place and freed by Destroy.
        /// </summary>
        public SBKMIPAttributes.TElKMIPTemplateAttribute TemplateAttribute
        {
            get
            {
                return this.FTemplateAttribute;
            }
        }
    }
}
