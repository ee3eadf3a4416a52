/*
 * Holds a derive key request batch item and converts it to and from a TElKMIPNode tree. The item
 * has an object type, a list of unique identifiers, a derivation method, derivation parameters and
 * a template attribute. Every field is mandatory: IsSet demands all of them, SaveToNode writes all
 * of them, and LoadFromNode re-checks IsSet after parsing. The identifier list is the only
 * repeatable field: loading fills it through AddUniqueIdentifier, and saving writes one child node
 * per entry. The three owned objects are created in the first constructor and released in Destroy.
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

    public class TElKMIPDeriveKeyRequest : TElKMIPRequestBatchItem
    {
        protected internal int FObjectType;
        /// <summary>
        /// Entries are appended by AddUniqueIdentifier and written back in list order by
        /// SaveToNode.
        /// </summary>
        protected internal SBStringList.TElStringList FUniqueIdentifiers;
        protected internal int FDerivationMethod;
        protected internal SBKMIPCommon.TElKMIPDerivationParameters FDerivationParameters;
        protected internal SBKMIPAttributes.TElKMIPTemplateAttribute FTemplateAttribute;
        /// <summary>
        /// Accepts 1 through 9 and throws EElKMIPError otherwise; 0 is the unset value, which IsSet
        /// rejects.
        /// </summary>
        protected internal void SetObjectType(int Value)
        {
            int __inArg0;
            __inArg0 = Value;
            if ((__inArg0 >= 1 && __inArg0 <= 9))
            {
                this.FObjectType = Value;
            }
            else
            {
                throw new SBKMIPConstants.EElKMIPError("Unknown Object Type");
            }
        }

        /// <summary>
        /// Accepts 1 through 7 and throws otherwise; 0 is the unset value stored by the constructor
        /// and Clear.
        /// </summary>
        protected internal void SetDerivationMethod(int Value)
        {
            int __inArg0;
            __inArg0 = Value;
            if ((__inArg0 >= 1 && __inArg0 <= 7))
            {
                this.FDerivationMethod = Value;
            }
            else
            {
                throw new SBKMIPConstants.EElKMIPError("Unknown Derivation Method");
            }
        }

        /// <summary>
        /// Backs the UniqueIdentifiers indexer. With two entries, indexes 0 and 1 return a string
        /// and index 2 throws EElKMIPError.
        /// </summary>
        protected internal string GetUniqueIdentifiers(int Index)
        {
            string result;
            if (Index < this.FUniqueIdentifiers.Count)
            {
                result = this.FUniqueIdentifiers[Index];
            }
            else
            {
                throw new SBKMIPConstants.EElKMIPError("List index out of bounds");
            }
            return result;
        }

        protected internal int GetUniqueIdentifiersCount()
        {
            int result;
            result = this.FUniqueIdentifiers.Count;
            return result;
        }

        /// <summary>
        /// Empties the identifier list and the two owned objects rather than replacing them, so
        /// references handed out by DerivationParameters and TemplateAttribute stay valid.
        /// </summary>
        protected internal override void Clear()
        {
            base.Clear();
            this.FObjectType = 0;
            this.FDerivationMethod = 0;
            this.ClearUniqueIdentifiers();
            this.FDerivationParameters.Clear();
            this.FTemplateAttribute.Clear();
        }

        /// <summary>
        /// Passes the fixed value 5 and the optional UniqueID to the base. It creates the three
        /// owned objects, which every other method expects to be non-null.
        /// </summary>
        public TElKMIPDeriveKeyRequest(byte[] UniqueID = null) : base(5, UniqueID)
        {
            this.FObjectType = 0;
            this.FDerivationMethod = 0;
            this.FUniqueIdentifiers = new SBStringList.TElStringList();
            this.FDerivationParameters = new SBKMIPCommon.TElKMIPDerivationParameters();
            this.FTemplateAttribute = new SBKMIPAttributes.TElKMIPTemplateAttribute();
        }

        /// <summary>
        /// Chains to the first constructor so the owned objects exist, then validates both values
        /// through the setters. For example, ObjectType 0 or DerivationMethod 8 throws EElKMIPError
        /// from the constructor.
        /// </summary>
        public TElKMIPDeriveKeyRequest(int ObjectType, int DerivationMethod, byte[] UniqueID = null) : this(UniqueID)
        {
            this.SetObjectType(ObjectType);
            this.SetDerivationMethod(DerivationMethod);
        }

        /// <summary>
        /// Each owned object passes through an object local because FreeAndNil takes an object by
        /// reference. All three fields end up null before base.Destroy runs.
        /// </summary>
        public override void Destroy()
        {
            object localref_FTemplateAttribute = this.FTemplateAttribute;
            SBUtils.__Global.FreeAndNil(ref localref_FTemplateAttribute);
            this.FTemplateAttribute = (SBKMIPAttributes.TElKMIPTemplateAttribute)localref_FTemplateAttribute;
            object localref_FDerivationParameters = this.FDerivationParameters;
            SBUtils.__Global.FreeAndNil(ref localref_FDerivationParameters);
            this.FDerivationParameters = (SBKMIPCommon.TElKMIPDerivationParameters)localref_FDerivationParameters;
            object localref_FUniqueIdentifiers = this.FUniqueIdentifiers;
            SBUtils.__Global.FreeAndNil(ref localref_FUniqueIdentifiers);
            this.FUniqueIdentifiers = (SBStringList.TElStringList)localref_FUniqueIdentifiers;
            base.Destroy();
        }

        /// <summary>
        /// Example: object type 2, one identifier, method 3 and both owned objects set gives true;
        /// the same item with no identifiers gives false. Method 1 adds a stricter check below.
        /// </summary>
        public override bool IsSet()
        {
            bool result;
            result = base.IsSet() && this.FObjectType > 0 && this.FUniqueIdentifiers.Count > 0 && this.FDerivationMethod > 0 && this.FDerivationParameters.IsSet() && this.FTemplateAttribute.IsSet();
            // For method 1 the derivation parameters must also carry an iteration count and a
            // non-empty salt, so a method-1 request with a null or zero-length salt is not set.
            // Because result is already true here, replacing it is the same as adding these
            // conditions.
            if (result && this.FDerivationMethod == 1)
            {
                result = this.FDerivationParameters.IsSetIterationCount && this.FDerivationParameters.Salt != null && this.FDerivationParameters.Salt.Length > 0;
            }

            return result;
        }

        public override void SaveToNode(SBKMIPEncodingCommon.TElKMIPNode ANode)
        {
            int I;
            int J;
            // No field in this payload is optional, so after this guard every field is written
            // without further checks.
            if (!this.IsSet())
            {
                throw new SBKMIPConstants.EElKMIPError("Invalid Batch Item");
            }

            base.SaveToNode(ANode);
            I = ANode.AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_REQUEST_PAYLOAD));
            ANode[I].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OBJECT_TYPE, (byte)5, this.FObjectType));
            // Each identifier becomes its own UNIQUE_IDENTIFIER child, in list order. Three
            // entries give three sibling nodes between the object type node and the derivation
            // method node.
            for (J = 0; J <= this.FUniqueIdentifiers.Count - 1; J++)
            {
                ANode[I].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, (byte)7, this.FUniqueIdentifiers[J]));
            }

            ANode[I].AddChildNode(new SBKMIPEncodingCommon.TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DERIVATION_METHOD, (byte)5, this.FDerivationMethod));
            // Each owned object gets a freshly attached empty child, fetched by the index
            // AddChildNode returns, and fills it in itself. These two children follow the method
            // node.
            this.FDerivationParameters.SaveToNode(ANode[I][ANode[I].AddChildNode(null)]);
            this.FTemplateAttribute.SaveToNode(ANode[I][ANode[I].AddChildNode(null)]);
        }

        /// <summary>
        /// Children may appear in any order. Object type, method, parameters and template are
        /// single-valued: a repeat is reported as a duplicate, and if ParsingError returns, the
        /// later one wins. Unknown tags are reported and skipped.
        /// </summary>
        public override void LoadFromNode(SBKMIPEncodingCommon.TElKMIPNode ANode, bool LiberalMode = true)
        {
            int I, J;
            bool HasObjectType;
            bool HasDerivationMethod;
            bool HasDerivationParameters;
            bool HasTemplateAttribute;
            HasObjectType = false;
            HasDerivationMethod = false;
            HasDerivationParameters = false;
            HasTemplateAttribute = false;
            if (SBUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM))
            {
                // Clear empties the identifier list, so identifiers from a previous load are not
                // kept.
                this.Clear();
                J = this.BaseLoadFromNode(ANode);
                if (J > -1)
                {
                    {
                        SBKMIPEncodingCommon.TElKMIPNode __withtemp0 = ANode[J];
                        for (I = 0; I <= __withtemp0.ChildNodesCount - 1; I++)
                        {
                            if (SBUtils.__Global.CompareContent(__withtemp0[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_OBJECT_TYPE))
                            {
                                if (HasObjectType)
                                {
                                    SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref this.FLoadResult, ref this.FLoadErrorMessage);
                                }
                                else
                                {
                                    HasObjectType = true;
                                }

                                // Stored before the 1..9 check, so an out-of-range value remains
                                // in the field if ParsingError returns.
                                this.FObjectType = __withtemp0[I].ValueAsInteger;
                                if (!(this.FObjectType >= 1 && this.FObjectType <= 9))
                                {
                                    SBKMIPCommon.__Global.ParsingError(4, "Unknown Object Type", LiberalMode, ref this.FLoadResult, ref this.FLoadErrorMessage);
                                }
                            }
                            else if (SBUtils.__Global.CompareContent(__withtemp0[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER))
                            {
                                // Identifiers may repeat, so no duplicate flag is kept and every
                                // occurrence is appended.
                                this.AddUniqueIdentifier(__withtemp0[I].ValueAsString);
                            }
                            else if (SBUtils.__Global.CompareContent(__withtemp0[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DERIVATION_METHOD))
                            {
                                if (HasDerivationMethod)
                                {
                                    SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref this.FLoadResult, ref this.FLoadErrorMessage);
                                }
                                else
                                {
                                    HasDerivationMethod = true;
                                }

                                this.FDerivationMethod = __withtemp0[I].ValueAsInteger;
                                if (!(this.FDerivationMethod >= 1 && this.FDerivationMethod <= 7))
                                {
                                    SBKMIPCommon.__Global.ParsingError(4, "Unknown Derivation Method", LiberalMode, ref this.FLoadResult, ref this.FLoadErrorMessage);
                                }
                            }
                            else if (SBUtils.__Global.CompareContent(__withtemp0[I].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DERIVATION_PARAMETERS))
                            {
                                if (HasDerivationParameters)
                                {
                                    SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref this.FLoadResult, ref this.FLoadErrorMessage);
                                }
                                else
                                {
                                    HasDerivationParameters = true;
                                }

                                // Exceptions from the nested loader become a ParsingError report
                                // rather than leaving this method.
                                try
                                {
                                    this.FDerivationParameters.LoadFromNode(__withtemp0[I]);
                                }
                                catch (Exception E)
                                {
                                    SBKMIPCommon.__Global.ParsingError(5, "Invalid Derivation Parameters", LiberalMode, ref this.FLoadResult, ref this.FLoadErrorMessage);
                                }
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

                // Checks the combined rules of IsSet even when each tag parsed. A payload with no
                // UNIQUE_IDENTIFIER tag, or a method-1 request without salt, is reported here.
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
        /// Accepts only another TElKMIPDeriveKeyRequest. Object type and method are copied straight
        /// into the fields, which skips the setters' range checks. The list and both owned objects
        /// copy through their own Assign, so this instance keeps its own objects.
        /// </summary>
        public override void Assign(TElKMIPRequestBatchItem Source)
        {
            if (!(Source is TElKMIPDeriveKeyRequest))
            {
                throw new SBKMIPConstants.EElKMIPError("Invalid type cast");
            }

            base.Assign(Source);
            this.FObjectType = (Source as TElKMIPDeriveKeyRequest).ObjectType;
            this.FUniqueIdentifiers.Assign((Source as TElKMIPDeriveKeyRequest).FUniqueIdentifiers);
            this.FDerivationMethod = (Source as TElKMIPDeriveKeyRequest).DerivationMethod;
            this.FDerivationParameters.Assign((Source as TElKMIPDeriveKeyRequest).DerivationParameters);
            this.FTemplateAttribute.Assign((Source as TElKMIPDeriveKeyRequest).TemplateAttribute);
        }

        public void RemoveUniqueIdentifier(int Index)
        {
            this.FUniqueIdentifiers.RemoveAt(Index);
        }

        public int AddUniqueIdentifier(string UniqueIdentifier)
        {
            int result;
            result = this.FUniqueIdentifiers.Add(UniqueIdentifier);
            return result;
        }

        public void ClearUniqueIdentifiers()
        {
            this.FUniqueIdentifiers.Clear();
        }
        public int ObjectType
        {
            get
            {
                return this.FObjectType;
            }

            set
            {
                this.SetObjectType(value);
            }
        }

        /// <summary>
        /// IndexerName exposes this read-only indexer as UniqueIdentifiers to other .NET languages.
        /// Entries change only through AddUniqueIdentifier, RemoveUniqueIdentifier and
        /// ClearUniqueIdentifiers.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("UniqueIdentifiers")]
        public string this[int Index]
        {
            get
            {
                return this.GetUniqueIdentifiers(Index);
            }
        }

        public int UniqueIdentifiersCount
        {
            get
            {
                return this.GetUniqueIdentifiersCount();
            }
        }

        public int DerivationMethod
        {
            get
            {
                return this.FDerivationMethod;
            }

            set
            {
                this.SetDerivationMethod(value);
            }
        }

        /// <summary>
        /// Read-only: callers fill the owned parameters object in place. With method 1, its
        /// iteration count and salt must be set for IsSet to pass.
        /// </summary>
        public SBKMIPCommon.TElKMIPDerivationParameters DerivationParameters
        {
            get
            {
                return this.FDerivationParameters;
            }
        }

        public SBKMIPAttributes.TElKMIPTemplateAttribute TemplateAttribute
        {
            get
            {
                return this.FTemplateAttribute;
            }
        }
    }
}
