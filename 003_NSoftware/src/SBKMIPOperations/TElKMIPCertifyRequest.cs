/*
 * Holds the fields of a certify request batch item and converts them to and from a TElKMIPNode
 * tree. The fields are an optional unique identifier, a certificate request type, the certificate
 * request bytes and a template attribute. SaveToNode first checks IsSet and lets the base class
 * write its own fields. It then appends a request payload node that holds only the fields that are
 * filled in. LoadFromNode goes the other way: it clears the object, lets BaseLoadFromNode find the
 * payload, reads each child by tag and reports problems through ParsingError. Clear, Destroy and
 * Assign all rely on FTemplateAttribute, which the constructor creates.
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

    public class TElKMIPCertifyRequest : TElKMIPRequestBatchItem
    {
        protected internal string FUniqueIdentifier;
        protected internal int FCertificateRequestType;
        protected internal byte[] FCertificateRequest;
        protected internal SBKMIPAttributes.TElKMIPTemplateAttribute FTemplateAttribute;
        /// <summary>
        /// Accepts only values 1 through 4; anything else, including 0, throws EElKMIPError and
        /// leaves the current value unchanged. The constructor and Clear store 0 directly, and
        /// IsSet and SaveToNode treat 0 as "no type".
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
        /// The CertificateRequest setter and Assign both route the request bytes through here, via
        /// CloneArray.
        /// </summary>
        protected internal void SetCertificateRequest(byte[] Value)
        {
            this.FCertificateRequest = SBUtils.__Global.CloneArray(Value);
        }

        /// <summary>
        /// Resets every field to its unset state: type 0, empty identifier, empty request bytes and
        /// an emptied template attribute. LoadFromNode calls this first, so values from an earlier
        /// load never mix with the new one.
        /// </summary>
        protected internal override void Clear()
        {
            base.Clear();
            this.FCertificateRequestType = 0;
            this.FUniqueIdentifier = "";
            this.FCertificateRequest = SBUtils.__Global.EmptyArray();
            this.FTemplateAttribute.Clear();
        }

        /// <summary>
        /// The base receives the fixed value 6 together with the optional UniqueID.
        /// FCertificateRequest is left null here; IsSet and SaveToNode treat null the same as an
        /// empty array.
        /// </summary>
        public TElKMIPCertifyRequest(string UniqueIdentifier = "", byte[] UniqueID = null) : base(6, UniqueID)
        {
            this.FUniqueIdentifier = UniqueIdentifier;
            this.FCertificateRequestType = 0;
            this.FTemplateAttribute = new SBKMIPAttributes.TElKMIPTemplateAttribute();
        }

        /// <summary>
        /// FreeAndNil takes an object by reference, so the field passes through an object local and
        /// is cast back, which leaves FTemplateAttribute null. The member is released before
        /// base.Destroy runs.
        /// </summary>
        public override void Destroy()
        {
            object localref_FTemplateAttribute = this.FTemplateAttribute;
            SBUtils.__Global.FreeAndNil(ref localref_FTemplateAttribute);
            this.FTemplateAttribute = (SBKMIPAttributes.TElKMIPTemplateAttribute)localref_FTemplateAttribute;
            base.Destroy();
        }

        /// <summary>
        /// Request bytes require a request type, but a type does not require bytes. Examples: 300
        /// bytes with type 2 gives true; 300 bytes with type 0 gives false; no bytes with any type
        /// gives true as long as base.IsSet() does.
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
            // Refuses to write an inconsistent item, such as request bytes without a type, by
            // throwing before anything is added to ANode.
            if (!this.IsSet())
            {
                throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
            }

            base.SaveToNode(ANode);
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

            // An empty child is added first and then fetched by its index, so the template
            // attribute serializes itself into a node that is already attached to the payload.
            if (this.FTemplateAttribute.IsSet())
            {
                this.FTemplateAttribute.SaveToNode(ANode[I][ANode[I].AddChildNode(null)]);
            }
        }

        /// <summary>
        /// Fields may appear in any order inside the payload. A repeated tag is reported as a
        /// duplicate, and if ParsingError returns, the later value overwrites the earlier one. Tags
        /// other than the four handled below are reported as unknown and skipped.
        /// </summary>
        public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
        {
            int I, J;
            bool HasUniqueIdentifier;
            bool HasCertType;
            bool HasCertificateRequest;
            bool HasTemplateAttribute;
            HasUniqueIdentifier = false;
            HasCertType = false;
            HasCertificateRequest = false;
            HasTemplateAttribute = false;
            if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
            {
                this.Clear();
                // J is the index of the payload child found by the base loader, or -1 when there
                // is none.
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

                                // The value is stored before the range check, so a value outside
                                // 1..4 stays in the field if ParsingError returns.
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

                                // Any exception from the template loader becomes a ParsingError
                                // report instead of leaving LoadFromNode.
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

                // Runs even when every tag parsed, to enforce the cross-field rule of IsSet. For
                // example, a payload with request bytes but no type tag is reported here.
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
        /// Only another TElKMIPCertifyRequest is accepted; anything else throws before anything is
        /// copied. The type goes straight into the field, so the 1..4 check of
        /// SetCertificateRequestType is not applied to the copied value.
        /// </summary>
        public override void Assign(TElKMIPRequestBatchItem Source)
        {
            if (!(Source is TElKMIPCertifyRequest))
            {
                throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
            }

            base.Assign(Source);
            this.FUniqueIdentifier = (Source as TElKMIPCertifyRequest).UniqueIdentifier;
            this.FCertificateRequestType = (Source as TElKMIPCertifyRequest).CertificateRequestType;
            this.SetCertificateRequest((Source as TElKMIPCertifyRequest).CertificateRequest);
            this.FTemplateAttribute.Assign((Source as TElKMIPCertifyRequest).TemplateAttribute);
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
        /// Read-only: callers edit the owned template object in place, and Destroy frees it.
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
