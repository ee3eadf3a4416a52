/*
 * Builds, checks, writes and parses a KMIP Put request batch item. The item carries a unique
 * identifier, a put function, an optional replaced identifier, one managed object and a list of
 * attributes. The object and the attributes are owned copies: SetPutObject and the list's Add copy
 * through factories, and Clear and Destroy free them. IsSet is the shared validity rule:
 * SaveToNode refuses to write unless it holds, and LoadFromNode reports an error when the parsed
 * result fails it. LoadFromNode clears the item first, lets the base class read the common part,
 * then dispatches each payload child by its tag name.
 */
using System;
using SBKMIPOperations;
using SBKMIPCommon;
using SBKMIPAttributes;
using SBKMIPEncodingCommon;
using SBDumper;
using SBUtils;
using SBConstants;
using SBKMIPConstants;
using static SBKMIPEncodingCommon.__Global;

namespace SBKMIPOperations
{
    /// <summary>
    /// Objects passed in for the put object are copied, so the item never holds a caller's instance
    /// directly.
    /// </summary>
    public class TElKMIPPutRequest : TElKMIPRequestBatchItem
    {
        protected internal string FUniqueIdentifier;
        /// <summary>
        /// 0 means unset. Only 1 and 2 pass SetPutFunction, and with 2 IsSet also needs
        /// FReplacedUniqueIdentifier.
        /// </summary>
        protected internal int FPutFunction;
        /// <summary>
        /// An empty string means absent; SaveToNode writes this value only when it is non-empty.
        /// </summary>
        protected internal string FReplacedUniqueIdentifier;
        /// <summary>
        /// Owned copy of the managed object; null until one is assigned or parsed.
        /// </summary>
        protected internal TElKMIPObject FPutObject;
        protected internal TElKMIPAttributesList FAttributes;
        /// <summary>
        /// Range check shared by the PutFunction setter and the four-argument constructor. Any
        /// value outside 1..2, including 0, throws EElKMIPError and leaves the stored value
        /// unchanged.
        /// </summary>
        protected internal void SetPutFunction(int Value)
        {
            int a;
            a = Value;
            if ((a >= 1 && a <= 2))
            {
                FPutFunction = Value;
            }
            else
            {
                throw new EElKMIPError("Unknown Put Function");
            }
        }
        
        /// <summary>
        /// Replaces the held object with a copy of Value. The old object is freed first; then the
        /// factory creates an instance of Value's class and Assign fills it, so the caller keeps
        /// Value. A null Value leaves FPutObject null. Exceptions propagate once the factory has
        /// been freed.
        /// </summary>
        protected internal void SetPutObject(TElKMIPObject Value)
        {
            TElKMIPObjectFactory factory; object _temp_fact_0; 
            if (FPutObject != null)
            {
                _temp_fact_0 = FPutObject;
                SBUtils.__Global.FreeAndNil(ref _temp_fact_0);
                FPutObject = (TElKMIPObject) _temp_fact_0;
            }
            
            if (Value != null)
            {
                factory = new TElKMIPObjectFactory();
                try
                {
                    try
                    {
                        FPutObject = factory.CreateInstance(Value);
                        FPutObject.Assign(Value);
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                }
                finally
                {
                    _temp_fact_0 = factory;
                    SBUtils.__Global.FreeAndNil(ref _temp_fact_0);
                    factory = (TElKMIPObjectFactory) _temp_fact_0;
                }
            }
        }
        
        /// <summary>
        /// Resets every field to its unset state, frees the held object and empties the attributes
        /// list. LoadFromNode calls this before parsing so that values from an earlier load do not
        /// survive.
        /// </summary>
        protected internal override void Clear()
        {
            object _temp_FPutObject_0; 
            base.Clear();
            FUniqueIdentifier = "";
            FPutFunction = 0;
            FReplacedUniqueIdentifier = "";
            if (FPutObject != null)
            {
                _temp_FPutObject_0 = FPutObject;
                SBUtils.__Global.FreeAndNil(ref _temp_FPutObject_0);
                FPutObject = (TElKMIPObject) _temp_FPutObject_0;
            }
            
            FAttributes.Clear();
        }
        
        /// <summary>
        /// Creates an empty item; IsSet stays false until the identifier, the function and the
        /// object are supplied.
        /// </summary>
        public TElKMIPPutRequest(byte [] UniqueID = null) : base(28, UniqueID)
        {
            FPutObject = null;
            FAttributes = new TElKMIPAttributesList();
            FUniqueIdentifier = "";
            FPutFunction = 0;
            FReplacedUniqueIdentifier = "";
        }
        
        /// <summary>
        /// The function and object go through the same setters the properties use, so an invalid
        /// PutFunction throws here. FPutObject is still null at this point, so SetPutObject has
        /// nothing to free.
        /// </summary>
        public TElKMIPPutRequest(string UniqueIdentifier, int PutFunction, TElKMIPObject PutObject, byte [] UniqueID = null) : base(28, UniqueID)
        {
            TElKMIPPutRequest _ = this;
            FAttributes = new TElKMIPAttributesList();
            FReplacedUniqueIdentifier = "";
            FUniqueIdentifier = UniqueIdentifier;
            _.SetPutFunction(PutFunction);
            _.SetPutObject(PutObject);
        }
        
        /// <summary>
        /// Frees the attributes list and any held object before the base teardown.
        /// </summary>
        public override void Destroy()
        {
            object _temp_FAttributes_0; object _temp_FPutObject_0; 
            _temp_FAttributes_0 = FAttributes;
            SBUtils.__Global.FreeAndNil(ref _temp_FAttributes_0);
            FAttributes = (TElKMIPAttributesList) _temp_FAttributes_0;
            if (FPutObject != null)
            {
                _temp_FPutObject_0 = FPutObject;
                SBUtils.__Global.FreeAndNil(ref _temp_FPutObject_0);
                FPutObject = (TElKMIPObject) _temp_FPutObject_0;
            }
            
            base.Destroy();
        }
        
        /// <summary>
        /// Requires a set base part, a non-empty identifier, a positive function and an object that
        /// is present and itself set. For function 2 the replaced identifier must also be
        /// non-empty. For example, function 2 with an empty replaced identifier gives false even
        /// when everything else is set.
        /// </summary>
        public override bool IsSet()
        {
            bool result;
            result = base.IsSet() && FUniqueIdentifier != "" && FPutFunction > 0 && FPutObject != null && FPutObject.IsSet();
            if (result && FPutFunction == 2)
            {
                result = FReplacedUniqueIdentifier != "";
            }
            
            return result;
        }
        
        public override void SaveToNode(TElKMIPNode ANode)
        {
            int index;
            if (!IsSet())
            {
                throw new EElKMIPError("Invalid Batch Item");
            }
            
            base.SaveToNode(ANode);
            // The payload's children are written in a fixed order: identifier, function, the
            // replaced identifier if present, the object in a fresh empty child, and then one
            // child per attribute.
            index = ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_REQUEST_PAYLOAD));
            ANode[index].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_UNIQUE_IDENTIFIER, 7, FUniqueIdentifier));
            ANode[index].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_PUT_FUNCTION, 5, FPutFunction, (byte []) null));
            if (FReplacedUniqueIdentifier != "")
            {
                ANode[index].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_REPLACED_UNIQUE_IDENTIFIER, 7, FReplacedUniqueIdentifier));
            }
            
            if (FPutObject != null)
            {
                FPutObject.SaveToNode(ANode[index][ANode[index].AddChildNode(null)]);
            }
            
            if (FAttributes.IsSet())
            {
                FAttributes.SaveToParentNode(ANode[index]);
            }
        }
        
        /// <summary>
        /// Problems are reported through ParsingError with codes 2 to 5, which receives LiberalMode
        /// and the FLoadResult and FLoadErrorMessage fields by reference.
        /// </summary>
        public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
        {
            TElKMIPPutRequest _ = this;
            int i; int childCount; int added;
            TElKMIPAttributeFactory attrFact; TElKMIPObjectFactory objFact; object _temp_attrFact_0; object _temp_objFact_0; 
            bool uniqueIdentifierSet = false;
            bool putFunctionSet = false;
            bool replacedUniqueIdentifierSet = false;
            bool putObjectSet = false;
            // A node with another tag is reported as Wrong Tag Name without calling Clear, so the
            // earlier contents remain.
            if (SBUtils.__Global.CompareContent(ANode.TagName, SB_KMIP_TAG_BATCH_ITEM))
            {
                Clear();
                // A result above -1 is used as the position of the child whose own children are
                // parsed below; -1 is reported as an invalid batch item.
                childCount = _.BaseLoadFromNode(ANode, true);
                if (childCount > -1)
                {
                    int _t_i = ANode[childCount].ChildNodesCount - 1;
                    i = 0;
                    if (i <= _t_i)
                    {
                        _t_i++;
                        do
                        {
                            #region SB_KMIP_TAG_UNIQUE_IDENTIFIER
                            
                            // Each field may appear once, and a repeat is reported with code 3.
                            // The value is assigned afterwards regardless, so if ParsingError
                            // returns, the later occurrence wins.
                            if (SBUtils.__Global.CompareContent(ANode[childCount][i].TagName, SB_KMIP_TAG_UNIQUE_IDENTIFIER))
                            {
                                if (uniqueIdentifierSet)
                                {
                                    SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                                }
                                else
                                {
                                    uniqueIdentifierSet = true;
                                }
                                
                                FUniqueIdentifier = ANode[childCount][i].ValueAsString;
                            }
                            else
                            #endregion
                            #region SB_KMIP_TAG_PUT_FUNCTION
                            
                            if (SBUtils.__Global.CompareContent(ANode[childCount][i].TagName, SB_KMIP_TAG_PUT_FUNCTION))
                            {
                                if (putFunctionSet)
                                {
                                    SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                                }
                                else
                                {
                                    putFunctionSet = true;
                                }
                                
                                // The value is stored directly rather than through SetPutFunction,
                                // so nothing throws here; anything other than 1 or 2 is reported
                                // with code 4.
                                FPutFunction = ANode[childCount][i].ValueAsInteger;
                                switch (FPutFunction)
                                {
                                    case 1:
                                    case 2:
                                        break;
                                    
                                    default:
                                        SBKMIPCommon.__Global.ParsingError(4, "Unknown Put Function", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                                        break;
                                }
                            }
                            else
                            #endregion
                            #region SB_KMIP_TAG_REPLACED_UNIQUE_IDENTIFIER
                            
                            if (SBUtils.__Global.CompareContent(ANode[childCount][i].TagName, SB_KMIP_TAG_REPLACED_UNIQUE_IDENTIFIER))
                            {
                                if (replacedUniqueIdentifierSet)
                                {
                                    SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                                }
                                else
                                {
                                    replacedUniqueIdentifierSet = true;
                                }
                                
                                FReplacedUniqueIdentifier = ANode[childCount][i].ValueAsString;
                            }
                            else
                            #endregion
                            #region --
                            
                            if (SBUtils.__Global.CompareContent(ANode[childCount][i].TagName, SB_KMIP_TAG_CERTIFICATE) || SBUtils.__Global.CompareContent(ANode[childCount][i].TagName, SB_KMIP_TAG_SYMMETRIC_KEY) || SBUtils.__Global.CompareContent(ANode[childCount][i].TagName, SB_KMIP_TAG_PUBLIC_KEY) || SBUtils.__Global.CompareContent(ANode[childCount][i].TagName, SB_KMIP_TAG_PRIVATE_KEY) || SBUtils.__Global.CompareContent(ANode[childCount][i].TagName, SB_KMIP_TAG_SPLIT_KEY) || SBUtils.__Global.CompareContent(ANode[childCount][i].TagName, SB_KMIP_TAG_SECRET_DATA) || SBUtils.__Global.CompareContent(ANode[childCount][i].TagName, SB_KMIP_TAG_OPAQUE_OBJECT) || SBUtils.__Global.CompareContent(ANode[childCount][i].TagName, SB_KMIP_TAG_PGP_KEY))
                            {
                                // Any of the eight object tags selects this branch. The factory
                                // picks the object class from the tag name, the object loads
                                // itself, and any exception becomes an Invalid Object report.
                                if (putObjectSet)
                                {
                                    SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                                }
                                else
                                {
                                    putObjectSet = true;
                                }
                                
                                objFact = new TElKMIPObjectFactory();
                                try
                                {
                                    try
                                        {
                                        FPutObject = objFact.CreateInstance(ANode[childCount][i].TagName);
                                        FPutObject.LoadFromNode(ANode[childCount][i]);
                                    }
                                    catch (Exception)
                                    {
                                        SBKMIPCommon.__Global.ParsingError(5, "Invalid Object", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                                    }
                                }
                                finally
                                {
                                    _temp_objFact_0 = objFact;
                                    SBUtils.__Global.FreeAndNil(ref _temp_objFact_0);
                                    objFact = (TElKMIPObjectFactory) _temp_objFact_0;
                                }
                            }
                            else
                            #endregion
                            #region SB_KMIP_TAG_ATTRIBUTE
                            
                            if (SBUtils.__Global.CompareContent(ANode[childCount][i].TagName, SB_KMIP_TAG_ATTRIBUTE))
                            {
                                // Attributes may repeat and are appended in order. The factory
                                // builds an instance from the node, Add stores a copy of it, and
                                // LoadFromNode then fills the stored copy at the returned
                                // position; failures become Invalid Attribute reports.
                                attrFact = new TElKMIPAttributeFactory();
                                try
                                {
                                    try
                                        {
                                        added = FAttributes.Add(attrFact.CreateInstance(ANode[childCount][i]));
                                        FAttributes[added].LoadFromNode(ANode[childCount][i]);
                                    }
                                    catch (Exception)
                                    {
                                        SBKMIPCommon.__Global.ParsingError(5, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                                    }
                                }
                                finally
                                {
                                    _temp_attrFact_0 = attrFact;
                                    SBUtils.__Global.FreeAndNil(ref _temp_attrFact_0);
                                    attrFact = (TElKMIPAttributeFactory) _temp_attrFact_0;
                                }
                            }
                            else
                            #endregion
                            #region Others
                            
                            {
                                // Unrecognised tags are reported with code 2 and otherwise
                                // skipped.
                                SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                            }
                            #endregion
                            
                            i++;
                        }
                        while (!(i == _t_i));
                    }
                }
                else
                {
                    SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                }
                
                // Runs after every child has been read, so a missing required field, or function 2
                // without a replaced identifier, is reported here as an invalid batch item.
                if (!IsSet())
                {
                    SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
                }
            }
            else
            {
                SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
            }
        }
        
        /// <summary>
        /// Copies another Put request; any other batch item type throws before anything changes.
        /// The function is copied without SetPutFunction's range check. The list's Assign copies
        /// the attributes item by item, and SetPutObject copies the object.
        /// </summary>
        public override void Assign(TElKMIPRequestBatchItem Source)
        {
            TElKMIPPutRequest _ = this;
            if (!(Source is TElKMIPPutRequest))
            {
                throw new EElKMIPError("Invalid type cast");
            }
            
            base.Assign(Source);
            FUniqueIdentifier = ((TElKMIPPutRequest) Source).UniqueIdentifier;
            FPutFunction = ((TElKMIPPutRequest) Source).PutFunction;
            FReplacedUniqueIdentifier = ((TElKMIPPutRequest) Source).ReplacedUniqueIdentifier;
            FAttributes.Assign(((TElKMIPPutRequest) Source).Attributes);
            _.SetPutObject(((TElKMIPPutRequest) Source).PutObject);
        }
        
        public string UniqueIdentifier
        {
            get
            {
                return FUniqueIdentifier;
            }
            set
            {
                FUniqueIdentifier = value;
            }
        }
        
        /// <summary>
        /// The setter throws for values other than 1 or 2.
        /// </summary>
        public int PutFunction
        {
            get
            {
                return FPutFunction;
            }
            set
            {
                TElKMIPPutRequest _ = this;
                _.SetPutFunction(value);
            }
        }
        
        public string ReplacedUniqueIdentifier
        {
            get
            {
                return FReplacedUniqueIdentifier;
            }
            set
            {
                FReplacedUniqueIdentifier = value;
            }
        }
        
        /// <summary>
        /// The getter returns the owned instance, while the setter stores a copy, so the object
        /// passed in is not the one later returned.
        /// </summary>
        public TElKMIPObject PutObject
        {
            get
            {
                return FPutObject;
            }
            set
            {
                TElKMIPPutRequest _ = this;
                _.SetPutObject(value);
            }
        }
        
        /// <summary>
        /// Read-only reference to the owned list; attributes are added through it, and Destroy
        /// frees it.
        /// </summary>
        public TElKMIPAttributesList Attributes
        {
            get
            {
                return FAttributes;
            }
        }
    }
}
